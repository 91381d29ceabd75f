/*
 * Runs the limit-break (quality up) view for main.char_id. SetInfo rebuilds the material id list
 * from main.quality_data, with "breath" last. It then either hides the material grid at max
 * quality or fills four slots, the level tip, the gold cost and the button. The limit-break button
 * checks level, gold and materials in that order and sends Player_Unit_Quality_Up only if all
 * pass. On success the callback raises quality_lv, deducts materials, hides the character view and
 * opens a success popup. OnLimitbreakShowEnd restores the view, reloads data and calls SetInfo
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;

public class Forging_LimitBreak : MonoBehaviour
{
    public Forging_Main main;
    public Text gold_text;
    public Text tip_text;

    /// <summary>
    /// Slots 0 to 2 show quality materials and slot 3 shows breath; the code treats index 3 as
    /// breath, so it relies on exactly three material keys coming before "breath" in
    /// materials_name.
    /// </summary>
    public GameObject[] materials_btn = new GameObject[4];
    public GameObject limitBreak_btn;
    public GameObject mat_grid;

    public GameObject can_obj;
    public GameObject cannot_obj;

    /// <summary>
    /// Ids line up by index with materials_btn and are shared by SetMaterialInfo, CheckAmount and
    /// the success callback.
    /// </summary>
    private List<string> materials_name = new List<string>();

    void Start()
    {
        //按鈕
        for (int i = 0; i < materials_btn.Length; i++)
        {
            // Material slots are registered too, but the handler only acts on limitBreak_btn, so
            // clicks on slots do nothing here.
            EventListener.Get(materials_btn[i]).onClick += OnClickFunction;
        }

        EventListener.Get(limitBreak_btn).onClick += OnClickFunction;

        Utility.GetComponent<Text>(limitBreak_btn, "Btn_Text").text = Localization.GetString("036000049");
    }

    public void SetInfo()
    {
        // Clearing first keeps repeated calls from piling up ids, which would push "breath" away
        // from index 3.
        materials_name.Clear();

        foreach(var key in main.quality_data.material.Keys)
        {
            materials_name.Add(key);
        }
        materials_name.Add("breath");

        // The top quality is the quality_disp_data row count minus 1; with 6 rows, quality_lv 5 or
        // more hides the grid. That branch leaves gold, slots and button as they were.
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv >= (main.masterData.quality_disp_data.data_Dict.Count) - 1)
        {
            mat_grid.SetActive(false);
            tip_text.text = Localization.GetString("015000024");
        }
        else
        {
            mat_grid.SetActive(true);
            for (int i = 0; i < materials_btn.Length; i++)
            {
                SetMaterialInfo(i);
            }

            SetTipInfo();
            gold_text.text = main.quality_data.gold_cost.ToString();
            SetLimitBtn();
        }
    }

    void SetMaterialInfo(int index)
    {
        string material_id = materials_name[index];
        var playerAmount = DataManager.Instance.GetPlayerItem(material_id);
        int matAmount = 0;

        // For example, slot 1 needs material[materials_name[1]], while slot 3 needs breath_cost
        // truncated to int.
        matAmount = index != 3 ?  main.quality_data.material[material_id] :  (int)main.quality_data.breath_cost;
           

        materials_btn[index].GetComponent<Item_OneSlot2>().SetInfo(material_id, playerAmount, matAmount).EnableLongPressShowItemDetail();
    }

    void SetTipInfo()
    {
        // Tip text is written only when the level is too low; otherwise it keeps its previous text
        // while the can and cannot objects swap.
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv < main.quality_data.lv_limit)
        {
            tip_text.text = Localization.GetString("015000025", new object[] { main.quality_data.lv_limit });
            can_obj.SetActive(false); 
            cannot_obj.SetActive(true);
        }
        else
        {
            can_obj.SetActive(true);
            cannot_obj.SetActive(false);
        }
    }

    void UpdateTipLabel(string text, float y, bool flag)
    {
        tip_text.gameObject.SetActive(flag);
    }

    void SetLimitBtn()
    {
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv >= (main.masterData.quality_disp_data.data_Dict.Count) - 1)
        {
            limitBreak_btn.transform.GetComponent<Image>().color = UnityEngine.Color.grey;
        }
    }

    //突破角色功能
    void LimitBreak()
    {
        Dictionary<string, int> dataDict = new Dictionary<string, int>();
        dataDict.Add(main.char_id.ToString(), 1);
        GameAPI.Instance.Player_Unit_Quality_Up(dataDict, OnPlayerUnitQualityUp);
    }

    //檢查材料是否滿足條件
    bool CheckAmount()
    {
        // Each slot overwrites enough and the loop stops at the first shortfall, so the result
        // reflects every slot only when all are met.
        bool enough = false;
        for (int i = 0; i < materials_btn.Length; i++)
        {
            string materialData = materials_name[i];

            if (i != 3)
            {
                enough = (DataManager.Instance.GetPlayerItem(materialData) < main.quality_data.material[materialData]) ? false : true;
            }
            else
            {
                enough = (DataManager.Instance.GetPlayerItem(materialData) < main.quality_data.breath_cost) ? false : true;
            }

            if (!enough)
            {
                break;
            }
        }
        return enough;
    }

    bool CheckQualityUp()
    {
        // Same order as ShowErrorMessage, so the toast names the same condition that blocked the
        // request.
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv < main.quality_data.lv_limit || GameAPI.Instance.GetPlayer_Me().user_data.gold < main.quality_data.gold_cost || !CheckAmount())
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    void ShowErrorMessage()
    {
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv < main.quality_data.lv_limit)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000025", new object[] { main.quality_data.lv_limit }), 1.0f);
        }
        else if (GameAPI.Instance.GetPlayer_Me().user_data.gold < main.quality_data.gold_cost)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("810000001"), 1.0f);
        }
        else if (!CheckAmount())
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000056"), 1.0f);
        }
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == limitBreak_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            if (CheckQualityUp())
            {
                LimitBreak();
            }
            else
            {
                // The tip indicators are refreshed before the toast so they match the current
                // level.
                SetTipInfo();
                ShowErrorMessage();
            }
        }
    }

    /// <summary>
    /// 角色[[ Limit break ]]
    /// </summary>
    void OnPlayerUnitQualityUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            //更新玩家角色數據
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv++;

            //扣除玩家突破材料
            for (int i = 0; i < materials_name.Count; i++)
            {
                string materialData = materials_name[i];
                // An id missing from the player's items is not deducted; instead every held item
                // is logged as an error.
                if (GameAPI.Instance.GetPlayer_Item().item_data.ContainsKey(materialData))
                {
                    if (i != 3)
                    {
                        DataManager.Instance.DeductPlayerItem(materialData, main.quality_data.material[materialData]);
                    }
                    else
                    {
                        DataManager.Instance.DeductPlayerItem("breath", main.quality_data.breath_cost);
                    }
                }
                else
                {
                    foreach(string key in GameAPI.Instance.GetPlayer_Item().item_data.Keys)
                    {
                        Debug.LogError(GameAPI.Instance.GetPlayer_Item().item_data[key]);
                    }
                }
            }

            // Whichever character view is in use, raw image or Spine skeleton, is hidden during
            // the success popup, and OnLimitbreakShowEnd re-enables the same one.
            if (main.isRawImage)
            {
                main.char_rawImage.gameObject.SetActive(false);
            }
            else
            {
                main.spine_Skeleton.gameObject.SetActive(false);
            }
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.LimitBreakSuccess, new object[] { main.char_id.ToString(), main.GetUnitImageType() });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.LimitBreakSuccess);
        }
        else
        {
            // On failure the error code is used as the localization key for the toast.
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1.0f);
        }
    }

    /// <summary>
    /// SetInfo runs last, after main.GetMasterData and the page switch, so the rebuilt material
    /// list reads whatever quality row that reload leaves in main.quality_data.
    /// </summary>
    public void OnLimitbreakShowEnd()
    {
        if (main.isRawImage)
        {
            main.char_rawImage.gameObject.SetActive(true);
        }
        else
        {
            main.spine_Skeleton.gameObject.SetActive(true);
        }

        PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
        main.GetMasterData(main.char_id.ToString());
        main.charInfo.SetChar(main.char_id.ToString());
        main.UpdatePlayerData();

        main.SetPageType(Forging_Main.pageType.limitBreak);
        main.nowPage = Forging_Main.pageType.limitBreak;
        SetInfo();
    }
}
