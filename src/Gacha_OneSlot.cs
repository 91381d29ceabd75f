/*
 * Shows one possible reward of a gacha as either a character head or an item slot, and records a
 * type code (1 unit, 2 item of type 3 or 6, 3 other item) and a rarity value through Type and
 * Talent. Reward types other than Unit and Item change nothing but hiding the fragment image.
 */
using UnityEngine;

public class Gacha_OneSlot : MonoBehaviour, ElneRo.IReset
{
    public GameObject item_obj;
    public GameObject char_obj;
    public UnityEngine.UI.RawImage icon_Image;
    public UnityEngine.UI.Image frame_Image;
    public UnityEngine.UI.Image rarityImage;
    public UnityEngine.UI.Image fragment_Image;
    public int Type { get { return m_Type; } }
    public int Talent { get { return m_Talent; } }
    private int m_Type;
    private int m_Talent;

    public void SetInfo(APIClass.Gacha_List.Reward_List info)
    {
        fragment_Image.gameObject.SetActive(false);
        //CharacterInfo
        if((int)info.type == (int)ENUM.GACHA_REWARD_TYPE.Unit)
        {
            char_obj.SetActive(false);
            frame_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("frame_chr7");
            ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead((string)info.id, icon_Image);
            rarityImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage((string)info.id);
            m_Type = 1;
            // For units Talent is the character's talent from master data.
            m_Talent = (int)ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData((string)info.id).talent;
            item_obj.SetActive(false);
            char_obj.SetActive(true);
        }
        //Item
        else if((int)info.type == (int)ENUM.GACHA_REWARD_TYPE.Item)
        {
            int itemType = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemType((string)info.id);
            if (itemType == 3 || itemType == 6)
            {
                m_Type = 2;
                // Talent comes from plus_img parsed as an integer; int.Parse throws if that text
                // is not a number.
                m_Talent = int.Parse(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemData((string)info.id).plus_img);
                item_obj.GetComponent<Item_OneSlot2>().SetInfo((string)info.id, (int)info.quantity, (int)info.lv, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
            }
            else
            {
                m_Type = 3;
                m_Talent = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemData((string)info.id).quality;
                // Items other than types 3 and 6 are shown with quantity 0 and level 0, and their
                // Talent is the item quality.
                item_obj.GetComponent<Item_OneSlot2>().SetInfo((string)info.id, 0, 0, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
            }
              
            char_obj.SetActive(false);
            // Turning the slot off then on runs its OnDisable and OnEnable handlers again even
            // when it was already active.
            item_obj.SetActive(false);
            item_obj.SetActive(true);
        }
    }
    
    public void Reset()
    {
        // Clears the loaded head texture and frame sprite so a reused slot shows nothing until
        // SetInfo runs.
        icon_Image.texture = null;
        frame_Image.sprite = null;
    }
}
