/*
 * Fills one soul slot in a selection view. With no data it shows the empty placeholder. With data
 * it shows the soul's icon and item name. When showEquip is set, it also shows a label with the
 * name of the character that has the soul equipped, if any.
 */
using UnityEngine;
using ElneRo;

public class SelectSoulControl : MonoBehaviour
{
    public GameObject empty_Obj;
    public GameObject have_Obj;
    public GameObject soul_Obj;
    public UnityEngine.UI.Text soulName_Text;
    public GameObject nowEquipText_Obj;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Both arguments are optional, so SetInfo() with no arguments shows the empty state.
    /// </summary>
    public void SetInfo(APIClass.Player_Get_Soul_List.Soul_Data mData = null,bool showEquip = false)
    {
        have_Obj.SetActive(mData != null);
        empty_Obj.SetActive(mData == null);
        if (mData != null)
        {
            // The icon gets no click callback here, unlike the cells in QuenchObj.
            soul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0,mData.star, ENUM.ItemOneSlotType.Item);
            soulName_Text.text= MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mData.item_id);
            if (showEquip)
            {
                // A unit_id of 0 means no owner, so the label is hidden.
                nowEquipText_Obj.SetActive(mData.unit_id != 0);
                if(mData.unit_id!=0)
                {
                    Utility.GetComponent<UnityEngine.UI.Text>(nowEquipText_Obj, "InfoTitle_Text").text = Localization.GetString("030000011");
                    Utility.GetComponent<UnityEngine.UI.Text>(nowEquipText_Obj, "InfoName_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(mData.unit_id);
                }
            }
        }
    }
}
