/*
 * Shows one sound entry with a title, a number and a lock overlay, and calls the given action when
 * the whole slot is clicked while unlocked. SetInfo stores its inputs and redraws; UnlockSoundBtn
 * only redraws the visuals as unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Sound_OneSlot : MonoBehaviour
{
    private string title;
    private string number;
    private object stage;
    private UnityAction soundClickedAction;

    public int grade;
    public bool unlock;

    public Text title_Text;
    public Text name_Text;
    public Text number_Text;

    public Image Icon;
    public GameObject unlock_Obj;

    public void SetInfo(string _title, string _number, bool _unlock, object _stage = null, UnityAction _SoundClickedAction = null)
    {
        title = _title;
        number = _number;
        unlock = _unlock;
        stage = _stage;
        soundClickedAction = _SoundClickedAction;
        RefreshUI();
    }

    public void UnlockSoundBtn()
    {
        IsUnlock(true , stage);
    }

    private void Awake()
    {
        // Registering in Awake means the click listener exists before SetInfo supplies an action.
        RegisterBtnEvent();
    }

    /// <summary>
    /// 點選整個Slot觸發功能
    /// </summary>
    private void RegisterBtnEvent()
    {
        EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
    }
    /// <summary>
    /// 呼叫 OnClickFunction 回調
    /// </summary>
    private void OnClickFunction(GameObject go)
    {
        // The lock check reads the overlay's active state, not the unlock field. After
        // UnlockSoundBtn hides the overlay, clicks go through even though unlock keeps its old
        // value.
        if (go == this.gameObject && soundClickedAction != null && !unlock_Obj.activeSelf)
        {
            soundClickedAction();
        }
    }

    private void RefreshUI()
    {
        title_Text.text = title + " -";
        number_Text.text = number;
        IsUnlock(unlock,stage);
    }
    private void IsUnlock(bool isUnlock , object _stage)
    {
        Icon.gameObject.SetActive(isUnlock);
        unlock_Obj.SetActive(!isUnlock);
        // The prompt text is written even when the slot is unlocked, with the stage object passed
        // to Localization.GetString.
        Utility.GetComponent<Text>(unlock_Obj, "Prompt/Text").text = Localization.GetString("035000012" , _stage);
    }
}
