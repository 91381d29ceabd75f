/*
 * Lets the player pick one of six exploration durations before starting an exploration of a given
 * area, difficulty and character set. When the panel comes in, SetClocks renames each timer object
 * to its key "1" to "6", labels it from the master time table, and selects the first. The current
 * choice is kept only as the timer object that selectedHintObj is parented to. Starting asks for
 * confirmation and sends the start request with the chosen key; on success it closes this popup
 * and the message, then shows the field exploration panel.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_SelectExploreTime : GamePanel
{
    #region Variables
    public GameObject closeBtnObj, selectedHintObj,
        startExploreBtnObj;

    /// <summary>
    /// Needs at least MAX_CLOCKS entries; each one is renamed to its timer key in SetClocks and
    /// registered as a clickable clock.
    /// </summary>
    public GameObject[] timerObjArray = new GameObject[6];

    public Text titleText, hintText;

    #region Variables - Game data
    private const int MAX_CLOCKS = 6;
    private string fieldAreaKey, difficultyKey;
    /// <summary>
    /// Character ids passed unchanged to the start request.
    /// </summary>
    private string[] exploreCharIdArray;
    #endregion

    #region Variables - Colors
    /// <summary>
    /// Alpha on a 0 to 255 scale: unselected clocks show at 153/255 = 0.6 opacity, and the selected
    /// one is fully opaque.
    /// </summary>
    private const int unselectedAlpha = 153;
    private const int selectedAlpha = 255;
    #endregion
    #endregion

    #region Custom functions
    #region Overrides
    // Use this for initialization
    private void Awake()
    {
        // Register buttons event
        RegisterBtnsEvent();

        // Set all localization string
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Set info which need by panel script before this panel is opened at the first time.
    /// </summary>
    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the area key, _data[1] the difficulty key as text, and _data[2] the
        // character id array.
        fieldAreaKey = _data[0].LoadString(string.Empty);
        difficultyKey = _data[1].LoadString(string.Empty);
        exploreCharIdArray = (string[])_data[2];
    }
    #endregion

    #region Event recipient functions
    /// <summary>
    /// Register buttons event.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // On button clicked.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(startExploreBtnObj).onClick = OnClickFunction;

        // Every clock shares the one click handler, which tells clocks apart from the close and
        // start buttons by elimination.
        foreach (GameObject obj in timerObjArray)
        {
            EventListener.Get(obj).onClick = OnClickFunction;
        }
    }

    /// <summary>
    /// Set UI localization label.
    /// </summary>
    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("034000038");
        hintText.text = Localization.GetString("034000034");
        Utility.GetComponent<Text>(startExploreBtnObj, "Text").text = Localization.GetString("034000037");
    }
    #endregion

    #region On button clicked
    /// <summary>
    /// On button clicked – for the button object that only clicked handler.
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SelectExploreTime);
        }
        else if (clickedObj == startExploreBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The selected clock is whichever timer object currently parents selectedHintObj, and
            // its name is the timer key set in SetClocks.
            string timerKey = selectedHintObj.transform.parent.gameObject.name;
            string confirmMessage = string.Format(Localization.GetString("034000039"), GetDisplayTimer(timerKey));

            // Only closes the message; no request is sent.
            UnityAction confirmAction = () =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            };

            UnityAction okAction = () =>
            {
                // Difficulty and timer keys are sent as ints, so "3" becomes 3.
                MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Start(fieldAreaKey, difficultyKey.LoadInt(), exploreCharIdArray, timerKey.LoadInt(),
                    (_isSuccess, _errorCode, _userData) =>
                    {
                        if (_isSuccess)
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SelectExploreTime);
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                            // On success both popups close before the field exploration panel is
                            // shown.
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.FieldExploration);
                        }
                        else
                        {
                            // A failure leaves this popup open and uses the error code as the
                            // message text key.
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                Localization.GetString("" + _errorCode), MessageType.Confirm);
                        }
                    });
            };

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), confirmMessage, okAction, confirmAction);
        }
        else
        {
            // Any other registered object is a clock.
            ChoiceClock(clickedObj);
        }
    }
    #endregion On button clicked

    #region On get JSON file data and set info

    /// <summary>
    /// Use to deal with the data that this panel need before show panel in.
    /// </summary>
    public override void In()
    {
        // Clocks are named and labeled before base.In, so ChoiceClock can parse their names and
        // the panel opens with a default choice.
        SetClocks();

        base.In();
    }

    private void SetClocks()
    {
        for (int index = 0; index < MAX_CLOCKS; ++index)
        {
            string timerKey = (index + 1).ToString();
            timerObjArray[index].name = timerKey;
            Utility.GetComponent<Text>(timerObjArray[index], "Text").text = GetDisplayTimer(timerKey);
        }

        ChoiceClock();
    }

    private void ChoiceClock(GameObject timerObj = null)
    {
        GameObject targetTimerObj = (timerObj == null ? timerObjArray[0] : timerObj);
        // Each name was set to index plus one in SetClocks, so clock "4" gives index 3.
        int selectedIndex = targetTimerObj.name.LoadInt() - 1;

        for (int index = 0; index < MAX_CLOCKS; ++index)
        {
            // The RGB from each clock's "Image" child is reused for both images; only the alpha
            // changes.
            Color color = Utility.GetComponent<Image>(timerObjArray[index], "Image").color;

            int alpha = (index == selectedIndex ? selectedAlpha : unselectedAlpha);
            Utility.GetComponent<Image>(timerObjArray[index], "Image").color = new Color(color.r, color.g, color.b, alpha / 255f);
            Utility.GetComponent<Image>(timerObjArray[index], "Time_Image").color = new Color(color.r, color.g, color.b, alpha / 255f);
        }

        // Moving the hint under the clock both shows the selection and records it for the start
        // button; SetAsFirstSibling draws it beneath the clock's other children.
        selectedHintObj.transform.SetParent(targetTimerObj.transform);
        selectedHintObj.transform.localPosition = Vector3.zero;
        selectedHintObj.transform.SetAsFirstSibling();
    }

    private string GetDisplayTimer(string timerKey)
    {
        // Duration in seconds from the master time table, looked up by key "1" to "6".
        int seconds = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_timereward_data[timerKey];
        string displayTime = string.Empty;

        // Up to 60 minutes shows minutes, and anything longer shows whole hours; integer division
        // truncates. Example: 3600 s shows 60 minutes, while 5400 s is 90 minutes and so shows 1
        // hour.
        if ((seconds / 60) <= 60)
            displayTime = string.Format(Localization.GetString("034000036"), seconds / 60);
        else
            displayTime = string.Format(Localization.GetString("034000035"), seconds / 3600);

        return displayTime;
    }
    #endregion
    #endregion
}
