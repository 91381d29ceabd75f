/*
 * Shows one gacha draw result as an egg that opens into a unit or item icon. SetInfo has to run
 * first: it stores the draw, picks the egg sprites from the rarity, fills either the item slot or
 * the character frame, and flags a fragment reward whose quantity equals that character's
 * replacement amount. OpenGacha then shrinks the egg and either plays the full-screen effect with
 * the new-unit panel first, or goes straight to the icon tween, which sets isOpen when it
 * finishes. Init, also run on disable, restores the closed look and clears the per-draw flags.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Egg_Slot : MonoBehaviour, ElneRo.IReset
{
    public GameObject egg_obj;
    public GameObject icon_obj;
    public GameObject UnitIcon_obj;
    public GameObject itemIcon_obj;
    public GameObject universal_obj;
    public GameObject changeTip_obj;
    public UnityEngine.UI.Image topEgg_image;
    public UnityEngine.UI.Image bottomEgg_image;
    public UnityEngine.UI.Image fadeInEffect_image;
    public UnityEngine.UI.Text eggName_text;
    public UnityEngine.UI.Text universalAmount_text;

    /// <summary>
    /// Draw entry from the last SetInfo; OpenGacha and the tween callbacks read its reward type and
    /// id, so SetInfo must be called before OpenGacha.
    /// </summary>
    private APIClass.Gacha_Draw.Draw_List eggData;
    private Dictionary<string, Sequence> animationList = new Dictionary<string, Sequence>();
    private Sequence iconSequence;
    /// <summary>
    /// Scale the icon grows to when opened; Init sets the icon to zero scale so the pop starts from
    /// nothing.
    /// </summary>
    private Vector3 iconSize = new Vector3(0.8f, 0.8f, 1);
    /// <summary>
    /// Seconds for the egg to shrink to zero in OpenGacha; openEggDuration times both the effect
    /// scale-up and the icon pop.
    /// </summary>
    private float closeEggDuration = 1f;
    private float openEggDuration = 1f;
    public int EggIndex;

    private bool isNewUnit;
    /// <summary>
    /// Set by SetInfo when a fragment reward is shown as its character; only Init clears it, so
    /// SetInfo relies on Init (or a disable) having run since the last draw.
    /// </summary>
    private bool isChange;
    /// <summary>
    /// Set at the end of the icon tween, at once when skipping, or when the new-unit panel opens;
    /// cleared by Init.
    /// </summary>
    public bool isOpen = false;
    
    void OnDisable()
    {
        // Returning the slot to its closed state whenever it is disabled means a reused slot
        // starts with the egg whole and the icon hidden.
        Init();
    }

    /// <summary>
    /// Drops the sprites and textures shown for the last reward, including those inside the item
    /// slot.
    /// </summary>
    public void Reset()
    { 
        Transform characterInfo = UnitIcon_obj.transform.Find("Character");

        //Character Image
        ElneRo.Utility.GetComponent<UnityEngine.UI.Image>(characterInfo.gameObject, "Rarity").sprite = null;
        ElneRo.Utility.GetComponent<UnityEngine.UI.RawImage>(characterInfo.gameObject, "CharHead_RawImage").texture = null;
        itemIcon_obj.GetComponent<Item_OneSlot2>().Reset();

        topEgg_image.sprite = null;
        bottomEgg_image.sprite = null;
    }

    /// <summary>
    /// Picks one of two display paths: the item slot when the reward type is Item and no fragment
    /// swap applies, otherwise the character frame. The same condition chooses rarity, name and
    /// which icon object is active.
    /// </summary>
    public void SetInfo(APIClass.Gacha_Draw.Draw_List data)
    {
        int rarity = 0;
        eggData = data;
        string unit_id = (string)data.reward_id;
        string name = string.Empty;
        // A fragment id such as frag_X is shown as character X only when reward_qty equals X's
        // frag_replace; any other quantity keeps the prefixed id and follows the item path.
        if(unit_id.IndexOf("frag_") != -1)
        {
            string character_id = unit_id.Replace("frag_", string.Empty);
            APIClass.Master_Data.Character_Data tempData = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(character_id);
            int targetQty = tempData.frag_replace;

            if((int)data.reward_qty == targetQty)
            {
                isChange = true;
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(changeTip_obj, "Msg_Text").text = ElneRo.Localization.GetString("023000032");
                unit_id = unit_id.Replace("frag_", string.Empty);
            }
        }
        
        // Item talents are offset by 10 before CheckEggColor parses the value as a
        // CharacterTalent, so an item talent of 2 becomes 12; characters use their talent
        // unchanged.
        rarity = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange ? 
                 (int)ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemTalent(unit_id) + 10 :
                 (int)ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unit_id).talent;

        CheckEggColor(rarity);

        name = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange ? 
               ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemName(unit_id) :
               ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(unit_id);

        if(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange)
        {
            // Item types 6 and 4 use the overload that also passes the reward level; other items
            // show only id and quantity.
            if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemType((string)data.reward_id) == 6
                || ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemType((string)data.reward_id) == 4)
            {
                itemIcon_obj.GetComponent<Item_OneSlot2>().SetInfo((string)data.reward_id, (int)data.reward_qty, (int)data.reward_lv, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
            }
            else
            {
                itemIcon_obj.GetComponent<Item_OneSlot2>().SetInfo((string)data.reward_id, (int)data.reward_qty, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
            }
        }            
        else
        {
            //Character Info
            universalAmount_text.text = ElneRo.Utility.LoadString(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unit_id).frag_replace);
            UnitIcon_obj.GetComponent<CharacterFrame>().SetInfo(unit_id, 1);

            // Ownership is read at SetInfo time; isNewUnit is not cleared by Init.
            isNewUnit = !ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unit_id) ? true : false; ;
        }

        // The two icon objects are set from opposite conditions, so exactly one of them is active
        // after SetInfo.
        itemIcon_obj.SetActive(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange);
        UnitIcon_obj.SetActive(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) != ENUM.GACHA_REWARD_TYPE.Item || isChange);
        eggName_text.text = name;
    }

    /// <summary>
    /// SR and SSR share one egg look; any other parsed talent logs an error and falls back to the R
    /// sprites.
    /// </summary>
    private void CheckEggColor(int talent)
    {
        string topEggName = string.Empty;
        string bottomEggName = string.Empty;

        switch (GetUnitTalent(talent))
        {
            case ENUM.CharacterTalent.R:
                topEggName = "gacha_icon_egg01";
                bottomEggName = "gacha_icon_egg06";
                break;
            case ENUM.CharacterTalent.SR:
            case ENUM.CharacterTalent.SSR:
                topEggName = "gacha_icon_egg03";
                bottomEggName = "gacha_icon_egg05";
                break;
            case ENUM.CharacterTalent.UR:
                topEggName = "gacha_icon_egg02";
                bottomEggName = "gacha_icon_egg04";
                break;
            default:
                Debug.LogError("talent Data is wrong!");
                topEggName = "gacha_icon_egg01";
                bottomEggName = "gacha_icon_egg06";
                break; ;
        }

        topEgg_image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(topEggName);
        bottomEgg_image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(bottomEggName);
    }
    
    /// <summary>
    /// True only for a Unit the player does not own whose talent is 12 or higher. reward_id is read
    /// as a character id, so this is called only for Unit rewards.
    /// </summary>
    private bool CheckSpAnimation()
    {
        if (!ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit((string)eggData.reward_id) &&
            (int)ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData((string)eggData.reward_id).talent >= 12)
        {
            return true;
        }
        return false;
    }
    
    private ENUM.CharacterTalent GetUnitTalent(int value)
    {
        // Enum.Parse throws when the text matches no member name or number, so a value outside the
        // enum stops SetInfo here.
        return (ENUM.CharacterTalent)System.Enum.Parse(typeof(ENUM.CharacterTalent), ElneRo.Utility.LoadString(value));
    }

    /// <summary>
    /// The effect image scales to 500 and fades to full white over openEggDuration together; only
    /// then does the callback open the panel and start the icon pop.
    /// </summary>
    private void EffectAnimation()
    {
        fadeInEffect_image.gameObject.SetActive(true);
        Sequence effectSeqence = DOTween.Sequence();
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_ga01");
        //Start animation
        effectSeqence.Append(fadeInEffect_image.GetComponent<RectTransform>().DOScale(new Vector3(500, 500, 0), openEggDuration)).
            Join(fadeInEffect_image.DOColor(new Color(1, 1, 1, 1), openEggDuration)).
            AppendCallback(()=>
            {
                //pop up the sp egg show panel
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GetNewUnit, new object[] { eggData.reward_id, true });
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GetNewUnit);
                isOpen = true;
                // Clears a shared flag on GachaShow_Main as the new-unit panel opens.
                GachaShow_Main.isNewUnitShowEnd = false;
                IconAnimation();
            });
    }

    private void IconAnimation()
    {
        float alpha = 0;
        // With skip on, the slot counts as open immediately instead of waiting for the tween
        // callback.
        if (GachaShow_Main.isSkip)
        {
            isOpen = true;
        }
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_ga03");
        // Any earlier icon tween is stopped first so two sequences never drive the icon scale at
        // once.
        iconSequence.Kill();
        iconSequence = DOTween.Sequence();
        iconSequence.Append(icon_obj.GetComponent<RectTransform>().DOScale(iconSize, openEggDuration).SetEase(Ease.OutElastic)).
            Join(DOTween.To(()=> alpha, x => alpha = x, 1, 1).SetEase(Ease.OutBack).OnUpdate(()=> 
            {
                ElneRo.Utility.SetAlpha(icon_obj.transform, alpha);
            })).
            AppendCallback(()=> 
            { 
                if(isChange)
                {
                    changeTip_obj.SetActive(true);
                }

                isOpen = true;
                eggName_text.gameObject.SetActive(true);
                // The fragment count shows only for Unit rewards the player owns when the tween
                // ends.
                if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)eggData.reward_type) == ENUM.GACHA_REWARD_TYPE.Unit && ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit((string)eggData.reward_id))
                {
                    universal_obj.SetActive(true);
                }
                // The effect image is returned to zero scale and clear alpha so a later
                // EffectAnimation starts from nothing.
                fadeInEffect_image.transform.localScale = new Vector3(0, 0, 0);
                fadeInEffect_image.color = new Color(1, 1, 1, 0);
            });
    }

    /// <summary>
    /// Starts the egg shrink and, in parallel, picks the reveal path; the special effect runs only
    /// for Units that pass CheckSpAnimation while skip is off.
    /// </summary>
    public void OpenGacha(int index)
    {
        EggIndex = index;
        GameObject unitInfo = new GameObject();
        egg_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0,0), closeEggDuration);
        if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)eggData.reward_type) == ENUM.GACHA_REWARD_TYPE.Unit)
        {
            if (CheckSpAnimation() && !GachaShow_Main.isSkip)
            {
                EffectAnimation();
            }
            else
            {
                IconAnimation();
            }
        }
        else
        {
            //Material Info

            IconAnimation();
        }
    }

    /// <summary>
    /// Restores the unopened look: full-size egg, hidden icon, name, tip and effect, and cleared
    /// index and flags.
    /// </summary>
    public void Init()
    {
        egg_obj.transform.localScale = Vector3.one;
        icon_obj.transform.localScale = Vector3.zero;
        eggName_text.gameObject.SetActive(false);
        universal_obj.SetActive(false);
        fadeInEffect_image.transform.localScale = Vector3.zero;
        fadeInEffect_image.color = new Color(1, 1, 1, 0);
        fadeInEffect_image.gameObject.SetActive(false);
        changeTip_obj.SetActive(false);
        EggIndex = 0;
        isOpen = false;
        isChange = false;
    }
}
