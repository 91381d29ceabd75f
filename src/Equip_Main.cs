using UnityEngine;
using ElneRo;

/// <summary>
/// Equipment screen of one character: its six equipment slots and the upgrade part for the slot in
/// focus. Party_Main and PartyUnitSelect_Main set the character (and slot) before showing it;
/// Member_Bot and Equip_Upgrade call ShowCharEquipInfo when the character or its equipment changed.
/// </summary>
public class Equip_Main : GamePanel
{
	public Equip_Upgrade equipUpgrade;
	public EquipControl[] equipControls = new EquipControl[6];

	public string nowCharId;
	int focusIndex;

	void Awake()
	{
		// Popup_EquipDowngradeConfirm finds the upgrade board by this name.
		equipUpgrade.gameObject.name = "EquipUpgradeBoard";
	}

	void Start()
	{
		for (int i = 0; i < equipControls.Length; i++)
		{
			EventListener.Get(equipControls[i].gameObject).onClick = OnClickEquip;
		}
	}

	public void SetFocusEquipIndex(int index, string charId)
	{
		focusIndex = index;
		nowCharId = charId;
	}

	protected override void OnIn()
	{
		ShowCharEquipInfo(nowCharId);
	}

	/// <summary>
	/// Shows the character's slots from the cached unit data and the focused slot in the upgrade part.
	/// </summary>
	public void ShowCharEquipInfo(string charId)
	{
		nowCharId = charId;
		for (int i = 0; i < equipControls.Length; i++)
		{
			equipControls[i].gameObject.name = i.ToString();
			equipControls[i].SetEquip(new CLASS.EquipInfo(charId, (ENUM.EquipType)i));
		}
		equipControls[focusIndex].SetSelect(true);
		equipUpgrade.SetEquipInfo(new CLASS.EquipInfo(charId, (ENUM.EquipType)focusIndex));
	}

	void OnClickEquip(GameObject go)
	{
		AudioManager.Instance.PlayEffect("sys_ui_con02");
		focusIndex = Utility.LoadInt(go.name);
		ShowCharEquipInfo(nowCharId);
	}
}
