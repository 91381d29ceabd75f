/*
 * One entry in the soul weapon list: it shows a weapon slot, marks whether the weapon is equipped,
 * and on click passes its data to the main panel's WeaponSelect with false.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulWeaponListObj : MonoBehaviour, ElneRo.IReset
{
	public GameObject soulWeapon_Obj;
	public GameObject selectFrame_Obj;
	public GameObject onEquip_Obj;

	public APIClass.Player_Get_Lng_List.Lng_Data mfocusdata;
	public int listindex;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

    /// <summary>
    /// Clears the slot so the pooled entry can be filled again.
    /// </summary>
    public void Reset()
    {
        soulWeapon_Obj.GetComponent<Item_OneSlot2>().Reset();
	}

    public void SetInfo(APIClass.Player_Get_Lng_List.Lng_Data mdata, int index)
	{
		// listindex and mfocusdata are kept for the click handlers.
		listindex = index;
		mfocusdata = mdata;
		soulWeapon_Obj.GetComponent<Item_OneSlot2>().SetInfo(mdata.item_id, 0, mdata.lv, ENUM.ItemOneSlotType.Item, ItemClick);
		// The equipped mark shows whenever unit_id is nonzero.
		onEquip_Obj.SetActive(mdata.unit_id != 0);
	}

	private void OnClickFucntion(GameObject btn)
	{
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mfocusdata, false);
	}

	private void ItemClick()
	{
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mfocusdata, false);
	}
}
