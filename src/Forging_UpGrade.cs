/*
 * Spends the six exp materials, exp_water_01 to exp_water_06, on the character selected on main.
 * Each use changes the local item count, exp and level at once, and the spent counts are reported
 * to the server in batches. A tap uses one item and sends right away. Holding a slot past
 * press_startTime makes Update use one item every frame, and the batch is sent on release.
 * item_list gathers counts not yet confirmed and sending_list the part already in flight, so
 * SendItemList sends only the difference and each reply removes exactly what its request carried.
 */
using System.Collections.Generic;
using System;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class Forging_UpGrade:MonoBehaviour {

    public Forging_Main main;
    public Animation forging_animation;
    public Text tip_text;
    public Text tipitem_Text;
    public Text expValue_Text;
    public GameObject[] item_Btn = new GameObject[6];
    public GameObject matGrid;
    /// <summary>
    /// Counts of items used since the last successful sync, keyed by item id. This is the payload
    /// sent to the server, and counts are removed from it only once a request carrying them succeeds.
    /// </summary>
    public Dictionary<string, int> item_list = new Dictionary<string, int>();
    /// <summary>
    /// Counts in item_list already carried by a request that has not yet replied.
    /// </summary>
    Dictionary<string, int> sending_list = new Dictionary<string, int>();
    string[] materials_name = new string[6];
    int amount = 1;
    /// <summary>
    /// Hold time, summed from Time.deltaTime in Update, after which a press turns into repeated
    /// use.
    /// </summary>
    private float press_startTime = 1f;
    /// <summary>
    /// Set to 99 in SetInfo. CheckUnitLevel and ShowErrorMessage compare the unit's level against
    /// it.
    /// </summary>
    int max_lv;
    bool isPress;
    float press_time;
    /// <summary>
    /// The slot held or last used; Update draws from this slot during a long press.
    /// </summary>
    int pressIndex;
    // Use this for initialization
    void Start () {
        forging_animation.enabled = true;
        for(int i = 0; i < materials_name.Length; i++) {
            materials_name[i] = "exp_water_0" + (i + 1);
        }
    }

    /// <summary>
    /// Clears the unsent counts and hooks both the click and press handlers on every slot, so each
    /// slot reacts to taps and to holds.
    /// </summary>
    void Awake() {
        tip_text.text = Localization.GetString("036000048");
        tipitem_Text.text = Localization.GetString("036000053");
        item_list.Clear();
        for(int i = 0; i < item_Btn.Length; i++) {
            EventListener.Get(item_Btn[i]).onClick += OnClickFunction;
            EventListener.Get(item_Btn[i]).onPress += OnPressFunction;
        }
    }

    /// <summary>
    /// press_time grows only while held and is zeroed on release. Past the one-second mark, every
    /// frame of the hold uses one more item from pressIndex, with the slot kept highlighted at full
    /// scale.
    /// </summary>
    void Update () {
        if(isPress) {
            press_time += Time.deltaTime;
        }

        if(press_time > press_startTime) {
            expValue_Text.color = new Color(166 / 255f, 255 / 255f, 100 / 255f);
            item_Btn[pressIndex].GetComponent<Item_OneSlot2>().expText.color = new Color(166 / 255f, 255 / 255f, 100 / 255f);
            item_Btn[pressIndex].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(36 / 255f, 100 / 255f, 50 / 255f, 255 / 255f);
            item_Btn[pressIndex].transform.localScale = new Vector3(1f, 1f, 1f);
            Unit_Strengthen(pressIndex);
        }
    }

    /// <summary>
    /// Also runs after every used item to refresh the owned counts on the slots. At level 99 or
    /// above it only shows a toast and leaves the slots as they are.
    /// </summary>
    public void SetInfo() {
        max_lv = 99;
        if((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= max_lv) {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000027"), 1f);
        } else {
            for(int i = 0; i < materials_name.Length; i++) {
                materials_name[i] = "exp_water_0" + (i + 1);
            }
            for(int i = 0; i < materials_name.Length; i++) {
                item_Btn[i].GetComponent<Item_OneSlot2>().SetInfo(materials_name[i], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]));
            }
        }
    }

    void OnClickFunction(GameObject btn) {
        for(int i = 0; i < item_Btn.Length; i++) {
            if(item_Btn[i] == btn) {
                // Copied out of i because the tween callbacks below run later, after the loop has
                // moved on.
                int index = i;
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su01");
                var sequence = DOTween.Sequence();
                // Bounces the slot: it scales to 1, turns green at 0.45, returns to 0.75, then
                // gets its yellow text and black outline back.
                sequence.Append(DOTween.To(() => item_Btn[index].transform.localScale, x => item_Btn[index].transform.localScale = x, new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack));
                sequence.InsertCallback(0.45f, () => {
                    item_Btn[index].GetComponent<Item_OneSlot2>().expText.color = new Color(166 / 255f, 255 / 255f, 100 / 255f);
                    item_Btn[index].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(36 / 255f, 100 / 255f, 50 / 255f, 255 / 255f);
                });
                sequence.Append(DOTween.To(() => item_Btn[index].transform.localScale, x => item_Btn[index].transform.localScale = x, new Vector3(0.75f, 0.75f, 0.75f), 0.3f).SetEase(Ease.OutBack));
                sequence.AppendCallback(() => {
                    item_Btn[index].GetComponent<Item_OneSlot2>().expText.color = new Color(255 / 255f, 255 / 255f, 0f);
                    item_Btn[index].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = Color.black;
                });

                // With none owned, the item-source popup for that material opens instead of using
                // anything.
                if(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]) <= 0) {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, materials_name[i]);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                } else {
                    // When the unit can't level further, an item is refused if it would push exp
                    // past the next-level amount. With 90 of 100 exp, an item worth 20 is refused,
                    // while one worth 10 is allowed and leaves exactly 100.
                    if(!CheckUnitLevel() && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp + main.masterData.item_data.GetData(materials_name[i]).exp > main.GetCharNextExp(main.char_data)) {
                        ShowErrorMessage();
                        return;
                    }
                    Unit_Strengthen(i);

                    UpgradeShow();
                    SendItemList();
                }
                pressIndex = i;
            }
        }
    }

    /// <summary>
    /// Fires with true on press and false on release. On release, a hold that passed the threshold
    /// flushes its gathered counts, the slot's look is reset, and press_time returns to 0 so the
    /// next press starts timing afresh.
    /// </summary>
    void OnPressFunction(GameObject btn, bool state) {
        isPress = state;

        for(int i = 0; i < item_Btn.Length; i++) {
            if(item_Btn[i] == btn) {
                pressIndex = i;
            }
        }
        if(!state) {
            if(press_time > press_startTime && item_list.Count != 0) {
                SendItemList();
            }
            for(int i = 0; i < item_Btn.Length; i++) {
                if(item_Btn[i] == btn) {
                    expValue_Text.color = Color.white;
                    item_Btn[i].GetComponent<Item_OneSlot2>().expText.color = new Color(255 / 255f, 255 / 255f, 0f);
                    item_Btn[i].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = Color.black;
                    item_Btn[i].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                }
            }
            press_time = 0;
            amount = 1;
        }
    }

    /// <summary>
    /// sent is the dictionary this reply's request carried, passed in by the lambda in SendItemList
    /// rather than taken from the server data. Failure frees only the in-flight mark, so the counts
    /// stay in item_list and go out with the next send. Success refreshes the bottom panel and
    /// drops the counts from both lists.
    /// </summary>
    private void OnPlayer_Unit_Strengthen(bool isSuccess, int errorCode, object userData) {
        var sent = userData as Dictionary<string, int>;
        if(!isSuccess) {
            RemoveCounts(sending_list, sent);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
            return;
        } else {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
            RemoveCounts(sending_list, sent);
            RemoveCounts(item_list, sent);
        }
    }

    /// <summary>
    /// Sends the counts in item_list that no pending request is carrying yet.
    /// </summary>
    private void SendItemList() {
        // For example, if item_list holds 5 of an item and sending_list holds 3, then 2 is sent
        // and sending_list becomes 5. When the first request succeeds, both lose 3, leaving 2 in
        // each, and the second reply clears them.
        var sent = new Dictionary<string, int>();
        foreach(var kv in item_list) {
            int pending;
            sending_list.TryGetValue(kv.Key, out pending);
            if(kv.Value > pending) {
                sent[kv.Key] = kv.Value - pending;
                sending_list[kv.Key] = kv.Value;
            }
        }
        // Nothing is new beyond what is already in flight, so no request goes out.
        if(sent.Count == 0) {
            return;
        }
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Strengthen(Utility.LoadInt(main.char_id), sent, (ok, code, data) => OnPlayer_Unit_Strengthen(ok, code, sent));
    }

    /// <summary>
    /// Subtracts key by key, and a key reaching zero or below is removed. Keys absent from target
    /// are skipped, and a null counts does nothing.
    /// </summary>
    private void RemoveCounts(Dictionary<string, int> target, Dictionary<string, int> counts) {
        if(counts == null) {
            return;
        }
        foreach(var kv in counts) {
            int value;
            if(target.TryGetValue(kv.Key, out value)) {
                if(value - kv.Value > 0) {
                    target[kv.Key] = value - kv.Value;
                } else {
                    target.Remove(kv.Key);
                }
            }
        }
    }

    /// <summary>
    /// True only while the unit's level is below both the player's own level and max_lv, meaning it
    /// can still gain a level.
    /// </summary>
    bool CheckUnitLevel() {
        if((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level ||
            (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= max_lv) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shared by taps and the per-frame hold path. The owned-count check keeps this path from
    /// taking the item count below 0.
    /// </summary>
    void Unit_Strengthen(int index) {
        if(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[index]) > 0) {
            SetLevel(index);
            SetInfo();
        } else {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("016000048"), 1f);
        }
    }

    void SetLevel(int index) {
        // Repeats the cap check from OnClickFunction, because the hold path in Update reaches here
        // without it.
        if(!CheckUnitLevel() && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp + main.masterData.item_data.GetData(materials_name[index]).exp > main.GetCharNextExp(main.char_data)) {
            ShowErrorMessage();
            return;
        }
        // The player's item count, exp and level all change locally before any server reply.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data[materials_name[index]]--;

        if(!item_list.ContainsKey(materials_name[index])) {
            item_list.Add(materials_name[index], 1);
        } else {
            item_list[materials_name[index]]++;
        }

        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp += main.masterData.item_data.GetData(materials_name[index]).exp;
        // Leveling is tried only while the unit can still gain a level; otherwise exp just builds
        // up to the next-level amount.
        if(CheckUnitLevel()) {
            CheckLevel();
        }
        main.charInfo.SetChar(main.char_id);
    }

    /// <summary>
    /// Recursive, so one item can grant several levels. With 250 exp and a next-level amount of 100
    /// at each step, it runs twice, leaving 50 exp and two more levels, and stops earlier if a cap
    /// is hit. The level-up effect on main shows only when main.isShow is false.
    /// </summary>
    void CheckLevel() {
        if((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp >= main.GetCharNextExp(main.char_data) && CheckUnitLevel()) {

            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp -= main.GetCharNextExp(main.char_data);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv++;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
            if(!main.isShow) {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).ShowLevelUp();
            }
            CheckLevel();
        }
    }

    /// <summary>
    /// The player-level cap is checked first, so when both caps apply, only its message shows.
    /// </summary>
    void ShowErrorMessage() {
        if((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level) {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1403"), 1f);
        } else if((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= max_lv) {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1402"), 1f);
        }
    }

    /// <summary>
    /// Scales the exp text to 1.2 and back over two 0.3 phases; the text is green while growing and
    /// white at the end.
    /// </summary>
    public void UpgradeShow() {
        var sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => expValue_Text.transform.localScale, x => expValue_Text.transform.localScale = x, new Vector3(1.2f, 1.2f, 1.2f), 0.3f).SetEase(Ease.OutBack));
        sequence.InsertCallback(0, () => {
            expValue_Text.color = new Color(166 / 255f, 255 / 255f, 100 / 255f);
        });
        sequence.Append(DOTween.To(() => expValue_Text.transform.localScale, x => expValue_Text.transform.localScale = x, new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack));
        sequence.AppendCallback(() => {
            expValue_Text.color = Color.white;
        });
    }
}
