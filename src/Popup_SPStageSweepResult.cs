/*
 * Shows the results of a sweep on a special stage as a vertical list of reward slots that appear
 * one at a time, with a spinning light behind the title. SetInfo stores the dungeon type and
 * difficulty, sets the texts and starts the light; OnIn builds the slots and reveals the first,
 * and each ShowNext call reveals the next or, past the last, shows the completion mark and the
 * again button. The again button requests another sweep with the same settings and rebuilds the
 * list on success, and Init resets the layout and pooled slots between runs.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_SPStageSweepResult : GamePanel
{
    public GameObject rewardOneSlot_obj;
    public GameObject light_obj;
    public GameObject complete_obj;
    public GameObject again_btn;
    public GameObject close_btn;
    public GameObject scroll_obj;
    public Text title_text;
    public Text compete_text;
    public ScrollRect scrolRect;
    public Slider bar;

    private Sequence lightSequence;

    private int dungeonType;
    private int difficult = (int)ENUM.DungeonDifficulty.normal;
    /// <summary>
    /// Index in rewardList of the slot revealed most recently; Init sets it back to 0.
    /// </summary>
    private int rewardIndex;
    readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";
    private List<GameObject> rewardList = new List<GameObject>();

    private void Start()
    {

        EventListener.Get(close_btn).onClick += OnClickFunction;
        EventListener.Get(again_btn).onClick += OnClickFunction;
        // The slider and scroll view mirror each other inverted: a bar value of 0.25 matches
        // verticalNormalizedPosition 0.75, so bar 0 is the top of the list.
        bar.onValueChanged.AddListener(v => UpdateScroll());
        scrolRect.onValueChanged.AddListener(v => UpdateSilder());
    }

    public override void Out(UnityAction action = null)
    {
        // Init returns the slots and collapses the content before the base close runs.
        Init();
        for (int i = 0; i < rewardList.Count; i++)
        {

            rewardList[i].GetComponent<SweepReward_OneSlot>().Reset();
        }
        base.Out(action);
    }

    public override void In()
    {
        base.In();
    }

    protected override void OnIn()
    {
        CreateReward();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    public override void SetInfo(params object[] _data)
    {
        dungeonType = Utility.LoadInt(_data[0], 0);
        difficult = Utility.LoadInt(_data[1], 0);
        title_text.text = Localization.GetString("010000041");
        compete_text.text = Localization.GetString("010000043");
        Utility.GetComponent<Text>(again_btn, "Text").text = Localization.GetString("010000067");
        LightAnimation();
    }

    public void UpdateScroll()
    {
        scrolRect.verticalNormalizedPosition = (1 - bar.value);
    }

    public void UpdateSilder()
    {
        bar.value = (1 - scrolRect.verticalNormalizedPosition);
    }

    private void CreateReward()
    {
        // The first slot holds the normal sweep reward; a second, bonus slot is added only when
        // the latest sweep response has bonus loot.
        GameObject list = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
        list.GetComponent<SweepReward_OneSlot>().SetRewardInfo(0, difficult, false);
        if(GameAPI.Instance.GetDungeon_Sweep().bonus_loot.Length > 0)
        {
            list = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
            list.GetComponent<SweepReward_OneSlot>().SetRewardInfo(0, difficult, true);

        }

        scroll_obj.SetActive(true);

        rewardList[rewardIndex].SetActive(true);
        // Slots are stacked 300 units apart downward and the content grows by 300 per slot, so
        // slot n sits at y = -300n.
        rewardList[rewardIndex].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, (rewardIndex) * -300, 0);
        scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 300);
        rewardList[rewardIndex].GetComponent<SweepReward_OneSlot>().ShowItemAnimation();
        // Asks the special stage main panel to refresh its count after the sweep.
        PanelManager.Instance.GetPanelScript<SPStage_Main>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main).UpdateCount();

    }

    public void ShowNext()
    {
        if (rewardIndex + 1 < rewardList.Count)
        {
            rewardIndex++;
            rewardList[rewardIndex].SetActive(true);
            rewardList[rewardIndex].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, (rewardIndex) * -300, 0);
            scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 300);
            // Slots 0 and 1 are revealed without moving the content; slot 2 lifts it by 187 and
            // each later slot by a full 300.
            if (rewardIndex == 2)
            {
                scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + 187, 0.5f);
            }
            else if (rewardIndex > 2)
            {
                scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + 300, 0.5f);
            }
            float alpha = 0f;

            Sequence mySequence = DOTween.Sequence();
            mySequence

                .Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f)
                .OnUpdate(() => Utility.SetAlpha(rewardList[rewardIndex].transform, alpha)));

            rewardList[rewardIndex].GetComponent<SweepReward_OneSlot>().ShowItemAnimation();
        }
        else
        {
            // After the last slot the content grows by 200 for the completion mark, which becomes
            // the last sibling so it follows the slots, and the content lifts by 200.
            complete_obj.SetActive(true);
            again_btn.SetActive(true);
            scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 200);
            complete_obj.transform.SetAsLastSibling();
            scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + 200, 0.5f);
        }
    }

    private void LightAnimation()
    {
        // Kill(true) completes and stops any earlier light sequence so repeated SetInfo calls do
        // not stack rotations; the new sequence turns the light one full clockwise circle every 2
        // seconds and loops without end.
        lightSequence.Kill(true);
        lightSequence = DOTween.Sequence();
        lightSequence
           .Append(light_obj.transform.DORotate(new Vector3(0, 0, -360), 2f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear)).SetLoops(-1);
    }

    /// <summary>
    /// On success the old slots are cleared and a new list is built from the fresh sweep data; on
    /// failure the error code serves as the localization key for a toast.
    /// </summary>
    private void OnDungeon_Sweep(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            Init();
            CreateReward();
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()));
        }
    }

    private void Init()
    {
        rewardIndex = 0;
        scroll_obj.gameObject.SetActive(false);
        complete_obj.SetActive(false);
        again_btn.SetActive(false);
        // Position 0 is the bottom of the content; the height goes back to 0 so the 300-unit
        // growth steps start over.
        scrolRect.verticalNormalizedPosition = 0;
        scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, 0);
        PoolManager.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == again_btn)
        {
            GameAPI.Instance.Dungeon_Sweep(dungeonType, difficult, OnDungeon_Sweep);
        }
        else if (btn == close_btn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageSweepResult);
        }
    }
}
