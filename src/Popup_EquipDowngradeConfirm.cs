/*
 * A confirmation popup for an equipment downgrade. SetInfo takes a cost and up to two item
 * id/count pairs, shows them in the material slots and stores them in the m1/m2 fields. Confirm
 * calls AcceptDownGrade on the upgrade board, adds the stored items to the player, then closes the
 * popup, so SetInfo must run before confirm. Close only plays a sound and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using APIClass;
using ElneRo;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;

public class Popup_EquipDowngradeConfirm : GamePanel
{
    public Text title_text;
    public GameObject closeBtn;
    public GameObject confirmBtn;
    public TextPic cost_Text;

    /// <summary>
    /// Needs at least two entries: slot 0 shows the first pair and slot 1 the second.
    /// </summary>
    public GameObject[] material_Obj;

    private int m1_back = 0;
    private int m2_back = 0;

    private string m1_id = string.Empty;
    private string m2_id = string.Empty;

    // Use this for initialization
    private void Start()
    {
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(confirmBtn).onClick = OnClickFunction;


        Utility.GetComponent<UnityEngine.UI.Text>(closeBtn, "Text").text = ElneRo.Localization.GetString("005000037");
        Utility.GetComponent<UnityEngine.UI.Text>(confirmBtn, "Text").text = ElneRo.Localization.GetString("016000005");
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == closeBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EquipDowngradeConfirm);
        }
        else if (obj == confirmBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // GameObject.Find only returns an active object, so this needs an active
            // "EquipUpgradeBoard" with an Equip_Upgrade component when confirm is pressed.
            GameObject.Find("EquipUpgradeBoard").GetComponent<Equip_Upgrade>().AcceptDownGrade();

            // The first pair is always added; the second is added only when its count is nonzero,
            // and SetInfo sets that count to 0 when there is no second id.
            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(m1_id, m1_back);
            if (m2_back != 0)
            {
                MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(m2_id, m2_back);
            }

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EquipDowngradeConfirm);
        }       
    }

    /// <summary>
    /// Expects _data as [0] cost, [1] first id, [2] first count, [3] second id, [4] second count;
    /// index 4 is read only when the second id passes StringCheck.
    /// </summary>
    public override void SetInfo(params object[] _data)
    { 
        title_text.text = ElneRo.Localization.GetString("036000089");


        string costValue = Utility.LoadString(_data[0]);
        cost_Text.text = ElneRo.Localization.GetString("015000040", costValue);

        // Both slots are turned back on each time because an earlier call may have hidden slot 1.
        material_Obj[0].SetActive(true);
        material_Obj[1].SetActive(true);

        m1_back = Utility.LoadInt(_data[2]);
        m1_id = Utility.LoadString(_data[1]);

        material_Obj[0].GetComponent<Item_OneSlot2>().SetInfo(Utility.LoadString(_data[1]), Utility.LoadInt(_data[2]), ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();

        if (Utility.StringCheck(Utility.LoadString(_data[3])))
        {
            material_Obj[1].GetComponent<Item_OneSlot2>().SetInfo(Utility.LoadString(_data[3]), Utility.LoadInt(_data[4]), ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();

            // Set on this branch; the else branch clears both so no earlier second material is
            // kept when the second id is empty.
            m2_id = Utility.LoadString(_data[3]);
            m2_back = Utility.LoadInt(_data[4]);
        }
        else
        {
            m2_id = string.Empty;
            m2_back = 0;
            material_Obj[1].SetActive(false);
        }
    }
}
