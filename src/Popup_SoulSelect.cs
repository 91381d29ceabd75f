using UnityEngine;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// Soul picker of one soul board slot. SoulBoardObj opens it with the soul in the slot (null for an
/// empty slot); the list holds the player's souls that the focused character does not wear, a
/// SoulListObj row picks the target, and the buttons equip it into the slot (replacing the soul
/// there), remove the slot's soul, or open the combine popup of the target (else the slot's soul).
/// </summary>
public class Popup_SoulSelect : GamePanel
{
	public SelectSoulControl nowSoul_Control;
	public SelectSoulControl targetSoul_Control;
	public GameObject soulList_Obj;
	public GameObject equip_Btn;
	public GameObject remove_Btn;
	public GameObject combine_Btn;
	public GameObject close_Btn;
	const string SOULLIST = "soulList_Obj";
	List<GameObject> soulObjList = new List<GameObject>();

	APIClass.Player_Get_Soul_List.Soul_Data nowSoul;
	APIClass.Player_Get_Soul_List.Soul_Data targetSoul;

	void Start()
	{
		EventListener.Get(equip_Btn).onClick = OnClickFunction;
		EventListener.Get(remove_Btn).onClick = OnClickFunction;
		EventListener.Get(combine_Btn).onClick = OnClickFunction;
		EventListener.Get(close_Btn).onClick = OnClickFunction;
	}

	public override void SetInfo(params object[] data)
	{
		// An empty slot passes a single null, which arrives as a null array.
		nowSoul = data == null ? null : data[0] as APIClass.Player_Get_Soul_List.Soul_Data;
		targetSoul = null;
	}

	public override void In()
	{
		Utility.GetComponent<UnityEngine.UI.Text>(equip_Btn, "Title_Text").text = Localization.GetString(nowSoul == null ? "030000006" : "030000026");
		Utility.GetComponent<UnityEngine.UI.Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
		Utility.GetComponent<UnityEngine.UI.Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
		remove_Btn.SetActive(nowSoul != null);
		nowSoul_Control.SetInfo(nowSoul);
		targetSoul_Control.SetInfo(null);
		PopulateSoul();
		base.In();
	}

	protected override void OnOut()
	{
		PoolManager.Instance.DespawnList(SOULLIST, soulObjList);
	}

	int FocusCharacter
	{
		get { return PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter; }
	}

	/// <summary>
	/// One row per soul not worn by the focused character; souls worn by others are marked.
	/// </summary>
	public void PopulateSoul()
	{
		PoolManager.Instance.DespawnList(SOULLIST, soulObjList);
		APIClass.Player_Get_Soul_List soulList = GameAPI.Instance.GetPlayer_Get_Soul_List();
		foreach (string key in soulList.soul_data.data_Dict.Keys)
		{
			APIClass.Player_Get_Soul_List.Soul_Data soul = soulList.soul_data.GetData(key);
			if (soul.unit_id == FocusCharacter)
			{
				continue;
			}
			GameObject gObj = PoolManager.Instance.SpawnInList(SOULLIST, soulList_Obj, soulObjList);
			gObj.name = key;
			gObj.GetComponent<SoulListObj>().SetSoulInfo(soul, soul.unit_id != 0);
			gObj.GetComponent<SoulListObj>().SetDetail();
			gObj.SetActive(true);
		}
		// A target that was merged away is no longer picked.
		if (targetSoul != null && !soulList.soul_data.ContainsKey(targetSoul.id))
		{
			SetTargerSoul(null);
		}
	}

	public void SetTargerSoul(APIClass.Player_Get_Soul_List.Soul_Data soul)
	{
		targetSoul = soul;
		foreach (GameObject gObj in soulObjList)
		{
			gObj.GetComponent<SoulListObj>().SetFrame(false);
		}
		targetSoul_Control.SetInfo(soul, true);
	}

	void OnClickFunction(GameObject btn)
	{
		if (btn == close_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_clo");
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SoulSelect);
		}
		else if (btn == equip_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			if (targetSoul == null)
			{
				return;
			}
			if (DataManager.Instance.CheckSameSoul(FocusCharacter, targetSoul.item_id, nowSoul != null ? nowSoul.space : 0))
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000041"), 1f);
				return;
			}
			if (nowSoul != null)
			{
				GameAPI.Instance.Player_Soul_Equipped(FocusCharacter, nowSoul.id, 2, nowSoul.space, OnRemoveNow);
			}
			else
			{
				TakeTarget();
			}
		}
		else if (btn == remove_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			GameAPI.Instance.Player_Soul_Equipped(FocusCharacter, nowSoul.id, 2, nowSoul.space, OnRemove);
		}
		else if (btn == combine_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			APIClass.Player_Get_Soul_List.Soul_Data soul = targetSoul ?? nowSoul;
			if (soul == null)
			{
				return;
			}
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulCombine, soul);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SoulCombine);
		}
	}

	void OnRemoveNow(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			nowSoul.unit_id = 0;
			TakeTarget();
		}
	}

	/// <summary>
	/// A target worn by another character is taken off that character first.
	/// </summary>
	void TakeTarget()
	{
		if (targetSoul.unit_id != 0)
		{
			GameAPI.Instance.Player_Soul_Equipped(targetSoul.unit_id, targetSoul.id, 2, targetSoul.space, OnRemoveTarget);
		}
		else
		{
			EquipTarget();
		}
	}

	void OnRemoveTarget(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			targetSoul.unit_id = 0;
			EquipTarget();
		}
	}

	void EquipTarget()
	{
		GameAPI.Instance.Player_Soul_Equipped(FocusCharacter, targetSoul.id, 1, DataManager.Instance.GetSoulEmptySpace(FocusCharacter), OnEquip);
	}

	void OnEquip(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			targetSoul.space = DataManager.Instance.GetSoulEmptySpace(FocusCharacter);
			targetSoul.unit_id = FocusCharacter;
			Refresh();
		}
	}

	void OnRemove(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			nowSoul.unit_id = 0;
			Refresh();
		}
	}

	void Refresh()
	{
		PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SoulSelect);
		PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(FocusCharacter);
	}
}
