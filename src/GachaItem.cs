/*
 * Fills the item detail view with the reward's name, description and icon.
 */
using UnityEngine.UI;
using UnityEngine;
using ElneRo;

public class GachaItem : MonoBehaviour
{
    public Text name_Text;
    public Text description_Text;
    public Gacha_OneSlot item_icon;

    public void SetInfo(APIClass.Gacha_List.Reward_List info)
    {
        name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(info.id);
        // The description is a localization key read from the item data.
        description_Text.text = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(info.id).description_1);
        item_icon.GetComponent<Gacha_OneSlot>().SetInfo(info);
    }
}
