/*
 * Runs the star-up view for one character, picked by main.char_id. SetFragmentInfo reads the
 * rarity row for the next star (star_lv + 1) and the character's fragment item. It caches both and
 * draws the count over the cost, the gold cost and a fill bar, so it must run before any button
 * click. The star-up button checks the conditions in order and shows a toast for the first one
 * that fails; otherwise it sends Player_Unit_Star_Up. On success the callback deducts fragments,
 * raises star_lv and opens the StarUp popup, and OnStarUpShowEnd redraws everything afterwards.
 * The other button opens the item exchange popup for this character's fragment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class Forging_Awake : MonoBehaviour
{
    public Forging_Main main;
    public Text fragmentAmount_text;
    public Text goldCost_text;
    public GameObject charFragment_btn;
    public GameObject multiFragment_btn;

    /// <summary>
    /// fragment_name, fragment_amount and rarity_data are filled only by SetFragmentInfo and are
    /// read later by the click handler and the success callback; until the first SetFragmentInfo
    /// call rarity_data is null.
    /// </summary>
    private string fragment_name;
    private int fragment_amount = 0;
    private APIClass.Master_Data.Char_Rarity_Data rarity_data;

    public Image bar_Image;
    public GameObject fragItem_Obj;
    public GameObject goldicon_obj;

    void Start()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked
        // GameObject with each field.
        EventListener.Get(charFragment_btn).onClick += OnClickFunction;
        EventListener.Get(multiFragment_btn).onClick += OnClickFunction;

        //文字處理
        Utility.GetComponent<Text>(charFragment_btn, "Btn_Text").text = Localization.GetString("036000051");
        Utility.GetComponent<Text>(multiFragment_btn, "Btn_Text").text = Localization.GetString("036000054");
    }

    public void SetFragmentInfo()
    {
        // The row key is star_lv + 1, so the costs shown are for the next star; for example,
        // star_lv 3 reads the row keyed "4".
        rarity_data = main.masterData.char_rarity_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1).ToString());
        fragment_name = main.masterData.character_data.GetData(main.char_id.ToString()).frag;
        // The count is a snapshot and only changes when SetFragmentInfo runs again, such as from
        // OnStarUpShowEnd.
        fragment_amount = DataManager.Instance.GetPlayerItem(fragment_name);

        // The slot shows the needed frag_cost and hides its own count text, because the owned
        // amount is written to fragmentAmount_text instead.
        fragItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(fragment_name, fragment_amount, rarity_data.frag_cost).EnableLongPressShowItemDetail().HideCountText();

        string color;
        // Red when the owned fragments are below frag_cost of the row keyed by the current
        // star_lv, white otherwise; the tag is closed right after the number where the text is
        // built.
        color = fragment_amount < main.masterData.char_rarity_data.GetData(GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv.ToString()).frag_cost ? "<color=#FF0000FF>" : "<color=#FFFFFFFF>";
        // Costs are shown only while the next star is within char_rarity_max; for example, with
        // max 6, star_lv 5 gives 6 <= 6 and shows costs, while star_lv 6 gives 7 and takes the max
        // branch.
        if (GameAPI.Instance.GetMaster_Data().game_settings_table_data.char_rarity_max >= GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1)
        {
            fragmentAmount_text.text = color + fragment_amount + "</color>/" + rarity_data.frag_cost;
            goldCost_text.text = rarity_data.gold_cost.ToString();
            // The gold label's x position is 429 when the gold icon is shown and 390 when the icon
            // is hidden with the text in its place.
            goldCost_text.gameObject.transform.localPosition = new Vector3(429, -90, 0);
            goldicon_obj.SetActive(true);
        }
        else
        {
            fragmentAmount_text.text = "";
            goldCost_text.text = Localization.GetString("016000086");
            goldCost_text.gameObject.transform.localPosition = new Vector3(390, -90, 0);
            goldicon_obj.SetActive(false);
        }

        //進度條
        bar_Image.fillAmount = (float)fragment_amount / rarity_data.frag_cost;
    }


    void CharStarUp()
    {
        // Only the local record changes here; it is called after the server has confirmed the
        // star-up.
        GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv++;
    }


    bool CheckStarUp()
    {
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv < rarity_data.quality_limit || GameAPI.Instance.GetPlayer_Me().user_data.gold < rarity_data.gold_cost || fragment_amount < rarity_data.frag_cost)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == charFragment_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Only the first failing check gives a toast: quality, then gold, then fragments, then
            // max rarity. A character at max who also lacks fragments sees the fragment message.
            if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv < rarity_data.quality_limit)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000026", new object[] { rarity_data.quality_limit }), 1.0f);
            }
            else if (GameAPI.Instance.GetPlayer_Me().user_data.gold < rarity_data.gold_cost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("810000001"), 1.0f);
            }
            else if (fragment_amount < rarity_data.frag_cost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036"), 1.0f);
            }
            else if (GameAPI.Instance.GetMaster_Data().game_settings_table_data.char_rarity_max < GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000029"), 1.0f);
            }
            else
            {
                // The request maps the character id as a string to 1.
                Dictionary<string, int> dataDict = new Dictionary<string, int>();
                dataDict.Add(main.char_id.ToString(), 1);

                GameAPI.Instance.Player_Unit_Star_Up(dataDict, OnPlayerUnitStarUp);
            }
        }
        else if (btn == multiFragment_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Info array order: the target fragment's item data, the owned "universal" count, the
            // "universal" id, then the target fragment id.
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemExchange);
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemExchange, new object[] { DataManager.Instance.GetItemData(main.masterData.character_data.GetData(main.char_id.ToString()).frag),
                                                                                                DataManager.Instance.GetPlayerItem("universal"), "universal",
                                                                                                main.masterData.character_data.GetData(main.char_id.ToString()).frag });
        }
    }

    #region 功能
    /// <summary>
    /// 角色[[ Star up ]]
    /// </summary>
    void OnPlayerUnitStarUp(bool isSuccess, int errorCode, object userData)
    {
        // A failed result does nothing here, with no toast. On success rarity_data is still the
        // row checked before the request, so the deducted frag_cost matches what was shown.
        if (isSuccess)
        {
            DataManager.Instance.DeductPlayerItem(fragment_name, rarity_data.frag_cost);
            CharStarUp();
            PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StarUp, new object[] { main.char_id });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StarUp);
        }
    }
    #endregion

    public void OnStarUpShowEnd()
    {
        // SetFragmentInfo runs first, so the cached rarity row moves to the new star_lv + 1 before
        // the rest of the screen refreshes.
        SetFragmentInfo();
        main.UpdatePlayerData();

        PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
        main.charInfo.SetChar(main.char_id.ToString());
    }

    #region 舞台特效

    Color starEffect = new Color(1, 1, 1, 0.5f);
    float duration = 0.5f;
    int loopCount = -1;

    #endregion
}
