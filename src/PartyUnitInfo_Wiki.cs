/*
 * Fills the story tab of the character panel with the unit's profile text and its fragment count
 * against the amount required, and offers a button that opens the item-source popup for that
 * fragment. SetInfo starts an endlessly looping alpha tween on the fragment icon effect, and it
 * runs until Reset kills it, so the owning panel calls Reset when it leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using NPDebug;
using DG.Tweening;

public class PartyUnitInfo_Wiki : MonoBehaviour
{
    public GameObject story_obj;
    public GameObject info_obj;
    public GameObject get_btn;
    public Item_OneSlot2 fragItem;
    public Image effect_image;
    public Text getTipTitle_text;
    public Text amount_text;
    public Text tipMessage_text;

    private Sequence mySequence;
    private string unitID = string.Empty;

    void Start()
    {
        EventListener.Get(get_btn).onClick += OnClickFunction;
    }

    public void SetInfo(string id)
    {
        unitID = id;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(story_obj, Localization.GetString("036000103"), Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterInfo(unitID).disposition));
        Utility.GetComponent<Text>(info_obj, "Title_Text").text = Localization.GetString("036000104");
        Utility.GetComponent<Text>(info_obj, "Age_Text").text = Localization.GetString("036000096") + Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterInfo(unitID).age);
        Utility.GetComponent<Text>(info_obj, "Height_Text").text = Localization.GetString("036000146") + Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterInfo(unitID).height);
        Utility.GetComponent<Text>(info_obj, "Disposition_Text").text = Localization.GetString("036000098") + Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterInfo(unitID).info_1);
        Utility.GetComponent<Text>(info_obj, "Info_Text").text = Localization.GetString("036000099") + Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterInfo(unitID).info_2);
        getTipTitle_text.text = Localization.GetString("036000149");

        // The count shows in one color while the player holds fewer fragments than frag_replace
        // and in another once they reach it. For example, 12 held of 50 gives "（12 / 50）" with 12
        // in the first color.
        string itemID = (string)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag;
        int amount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID);
        string colorStr = amount < (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag_replace ? "D6452A" : "99E05EFF";

        amount_text.text = "（<color=#" + colorStr + ">" + amount + "</color> / " + MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag_replace + "）";
        tipMessage_text.text = Localization.GetString("036000150", MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag_replace);

        fragItem.SetInfo("frag_" + unitID, amount, ENUM.ItemOneSlotType.Item);

        IconEffect();
    }

    /// <summary>
    /// Tweens a local alpha from 0.5 to 1 over half a second and applies it to effect_image on each
    /// update; SetLoops(-1) repeats this without end.
    /// </summary>
    void IconEffect()
    {
        float alpha = 0.5f;
        mySequence = DOTween.Sequence();
        mySequence.SetLoops(-1);
        mySequence.Append(DOTween.To(()=> alpha, x=> alpha = x, 1, 0.5f).OnUpdate(()=>
        {
            Utility.SetAlpha(effect_image.transform, alpha);
        }));
    }

    /// <summary>
    /// Stops the looping icon tween that SetInfo started.
    /// </summary>
    public void Reset()
    {
        mySequence.Kill();
    }

    /// <summary>
    /// Ignores which object sent the click, since get_btn is the only one registered here.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
    }
}
