/*
 * Drives one cell of a scrolling soul list, building its item slot lazily. SetSoulInfo only stores
 * the data. Update calls SetDetail once the cell has been visible for more than one second in
 * total. When the cell becomes invisible its slot is hidden at once, and a 3 second timer starts
 * that then calls CleanItem_OneSlot2. Either click path selects this soul in the SoulSelect popup
 * and shows the selection frame.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulListObj : MonoBehaviour, IReset {
    public GameObject soul_Obj;
    public GameObject onEquip_Obj;
    public Text onEquip_Text;
    public GameObject selectFrame_Obj;
    APIClass.Player_Get_Soul_List.Soul_Data mSoul;
    bool m_isEquip;
    bool isAlreadySet;
    bool isVisible;
    bool startCountInvisible;
    /// <summary>
    /// Seconds after becoming invisible before CleanItem_OneSlot2 runs.
    /// </summary>
    const float cleanTime = 3.0f;
    float countTime;
    float countSetinfoTime;

    void Start () {
        onEquip_Text.text = Localization.GetString ("030000030");
        EventListenerScroll.Get (this.gameObject).onClick = OnClick;
    }

    public void Reset () {
        soul_Obj.GetComponent<Item_OneSlot2> ().Reset ();
    }

    void Update () {
        if (startCountInvisible) {
            countTime += Time.deltaTime;
            if (countTime >= cleanTime) {
                CleanItem_OneSlot2 ();
            }
        }

        if (mSoul != null && isVisible) {
            // The timer is only reset after SetDetail, so visible time before that adds up over
            // several visible periods.
            countSetinfoTime += Time.deltaTime;
            if (!isAlreadySet && countSetinfoTime > 1.0f) {
                SetDetail ();
                countSetinfoTime = 0f;
            }
            // Runs every visible frame, which shows the slot again after OnBecameInvisible hid it,
            // even before SetDetail has filled it.
            soul_Obj.SetActive (true);
        }
    }

    public void SetSoulInfo (APIClass.Player_Get_Soul_List.Soul_Data mdata, bool isEquip) {
        mSoul = mdata;
        m_isEquip = isEquip;
        // A new soul must be drawn again, so SetDetail runs after the next second of visible time.
        isAlreadySet = false;
    }

    public void SetDetail () {
        soul_Obj.GetComponent<Item_OneSlot2> ().SetInfo (mSoul.item_id, 0, mSoul.star, ENUM.ItemOneSlotType.Item, Click);
        onEquip_Obj.SetActive (m_isEquip);
        // A redrawn cell starts unselected; only a click turns the frame on.
        SetFrame (false);
        isAlreadySet = true;
    }

    void OnClick (GameObject btn) {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulSelect> (ENUM.PopPanelType.SoulSelect).SetTargerSoul (mSoul);
        SetFrame (true);
    }

    public void Click () {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulSelect> (ENUM.PopPanelType.SoulSelect).SetTargerSoul (mSoul);
        SetFrame (true);
    }
    /// <summary>
    /// 選取框。
    /// </summary>
    public void SetFrame (bool isOn) {
        selectFrame_Obj.SetActive (isOn);
    }

    public void CleanItem_OneSlot2 () {
        soul_Obj.SetActive (false);
        startCountInvisible = false;
    }

    void OnBecameVisible () {
        startCountInvisible = false;
        countTime = 0.0f;
        isVisible = true;
    }

    void OnBecameInvisible () {
        startCountInvisible = true;
        soul_Obj.SetActive (false);
        isVisible = false;
    }
}
