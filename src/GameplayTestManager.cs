/*
 * Keeps an editable test party of five character slots in memory, stores it as JSON in PlayerPrefs
 * under "party", and pushes edited values into DataManager as fake unit data. Most setters load
 * the party on first use, change one slot, forward the relevant values to DataManager, and then
 * rewrite the whole save through SaveParty. LoadPartyData either rebuilds the party from the saved
 * JSON and replays soul weapons, souls, practice, fate and bonuses into DataManager, or builds
 * fresh defaults. GetMasterData and GetEditorData lock buttons, fetch editor data through GameAPI,
 * copy its tables over the master data, then unlock and run the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;

public class GameplayTestManager : MonoBehaviourSingleton<GameplayTestManager>
{
	/// <summary>
	/// Root object that JSONPopulate fills from the saved JSON, so its field names must match the
	/// keys SaveParty writes.
	/// </summary>
	public class PartyTest
	{
		/// <summary>
		/// One party slot; an id of "0" marks an empty slot, which is the default and is skipped
		/// when data is replayed into DataManager.
		/// </summary>
		public class Character : ApiGenerator.ApiTemplate
		{
			public ObscuredString id;

			public ObscuredInt level;

			public ObscuredInt star_lv;

			public ObscuredInt quality_lv;

			public ObscuredInt favorite_lv;

			/// <summary>
			/// Keyed "0" to "5"; SaveParty reads exactly those six keys.
			/// </summary>
			public ApiGenerator.Dict<Equipment> equipment;

			/// <summary>
			/// Keyed by zero-based slot string; SetSoulWeapon writes key space-1, so space 3 lands
			/// in key "2".
			/// </summary>
			public ApiGenerator.Dict<SoulWeapon> soulWeapon;

			public ApiGenerator.Dict<Soul> soul;

			/// <summary>
			/// Seven entries by default; SetSkillLevel indexes into it directly.
			/// </summary>
			public ObscuredInt[] skill_lvs;

			/// <summary>
			/// Four entries by default; LoadPartyData maps them to practice value types by
			/// position.
			/// </summary>
			public ObscuredInt[] practice_lvs;

			/// <summary>
			/// Six flags; SetFate rebuilds it as six false flags when it is null or shorter.
			/// </summary>
			public bool[] fate;

			/// <summary>
			/// Not written by SaveParty; SetOther recomputes it from DataManager.OtherBonus after
			/// loading and after level or favorite changes.
			/// </summary>
			public Dictionary<ObscuredString, ObscuredFloat> other;
		}

		public class Equipment : ApiGenerator.ApiTemplate
		{
			public int level;

			public int star_lv;

			public int quality_lv;
		}

		public class SoulWeapon : ApiGenerator.ApiTemplate
		{
			public string id;

			public int lv;

			public int space;
		}

		public class Soul : ApiGenerator.ApiTemplate
		{
			public string id;

			public int lv;

			public int space;
		}

		public ApiGenerator.Dict<Character> character;
	}

	private APIClass.Master_Data m_MasterData;

	/// <summary>
	/// Null until Load runs; every setter calls Load first when it is still null.
	/// </summary>
	private PartyTest m_PartyTest;

	public PartyTest Party => m_PartyTest;

	/// <summary>
	/// Replaces the in-memory party with the saved one, or with defaults, and also saves it again.
	/// </summary>
	public void Load()
	{
		m_PartyTest = LoadPartyData();
	}

	/// <summary>
	/// index is a slot key such as "0" to "4". Writes the base stats, pushes fate for a non-empty
	/// character, recomputes the bonus and saves.
	/// </summary>
	public void SetParty(string index, string id, int level, int star_lv, int quality_lv)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		m_PartyTest.character.GetData(index).id = id;
		m_PartyTest.character.GetData(index).level = level;
		m_PartyTest.character.GetData(index).star_lv = star_lv;
		m_PartyTest.character.GetData(index).quality_lv = quality_lv;
		// "0" is the empty-slot id, so no fate is pushed for it; SetOther below still runs.
		if (id != "0")
		{
			MonoBehaviourSingleton<DataManager>.Instance.SetFakeFate(m_PartyTest.character.GetData(index).id, m_PartyTest.character.GetData(index).fate);
		}
		SetOther(index);
		SaveParty();
	}

	/// <summary>
	/// Favorite level is an input to OtherBonus, so the bonus is recomputed before saving.
	/// </summary>
	public void SetFavoriteLV(string index, int favorite_lv)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		m_PartyTest.character.GetData(index).favorite_lv = favorite_lv;
		SetOther(index);
		SaveParty();
	}

	/// <summary>
	/// When Utility.StringCheck rejects id, nothing is changed or saved.
	/// </summary>
	public void SetSoulWeapon(string index, string id, int level, int space)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		if (!Utility.StringCheck(id))
		{
			return;
		}
		// Space is one-based and the dictionary key zero-based: space 1 goes to key "0".
		int slot = space - 1;
		m_PartyTest.character.GetData(index).soulWeapon.GetData(slot.ToString()).id = id;
		m_PartyTest.character.GetData(index).soulWeapon.GetData(slot.ToString()).lv = level;
		m_PartyTest.character.GetData(index).soulWeapon.GetData(slot.ToString()).space = space;
		// DataManager is told the slot's character id, not the slot key.
		MonoBehaviourSingleton<DataManager>.Instance.SetFakeSoulWeapontoUnit(m_PartyTest.character.GetData(index).id, id, level, space);
		SaveParty();
	}

	/// <summary>
	/// Mirrors SetSoulWeapon for souls, with the same space-to-key shift and early return.
	/// </summary>
	public void SetSoul(string index, string id, int level, int space)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		if (!Utility.StringCheck(id))
		{
			return;
		}
		int slot = space - 1;
		m_PartyTest.character.GetData(index).soul.GetData(slot.ToString()).id = id;
		m_PartyTest.character.GetData(index).soul.GetData(slot.ToString()).lv = level;
		m_PartyTest.character.GetData(index).soul.GetData(slot.ToString()).space = space;
		MonoBehaviourSingleton<DataManager>.Instance.SetFakeSoultoUnit(m_PartyTest.character.GetData(index).id, id, level, space);
		SaveParty();
	}

	/// <summary>
	/// Does not save; SetParty and SetFavoriteLV save right after calling it, and the result is
	/// never persisted anyway.
	/// </summary>
	public void SetOther(string index)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		m_PartyTest.character.GetData(index).other = MonoBehaviourSingleton<DataManager>.Instance.OtherBonus(m_PartyTest.character.GetData(index).id, m_PartyTest.character.GetData(index).favorite_lv);
	}

	/// <summary>
	/// fateIndex must be 0 to 5 after the resize below; the whole array is pushed to DataManager,
	/// not just the changed flag.
	/// </summary>
	public void SetFate(string index, int fateIndex, bool isOn)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		// A shorter array loaded from JSON is replaced, so any flags it held are lost.
		if (m_PartyTest.character.GetData(index).fate == null || m_PartyTest.character.GetData(index).fate.Length < 6)
		{
			m_PartyTest.character.GetData(index).fate = new bool[6];
		}
		m_PartyTest.character.GetData(index).fate[fateIndex] = isOn;
		MonoBehaviourSingleton<DataManager>.Instance.SetFakeFate(m_PartyTest.character.GetData(index).id, m_PartyTest.character.GetData(index).fate);
		SaveParty();
	}

	/// <summary>
	/// charIndex picks the slot and index the equipment key "0" to "5"; equipment is only saved,
	/// not forwarded to DataManager.
	/// </summary>
	public void SetEquipment(string charIndex, string index, int level, int star_lv, int quality_lv)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		m_PartyTest.character.GetData(charIndex).equipment.GetData(index).level = level;
		m_PartyTest.character.GetData(charIndex).equipment.GetData(index).star_lv = star_lv;
		m_PartyTest.character.GetData(charIndex).equipment.GetData(index).quality_lv = quality_lv;
		SaveParty();
	}

	/// <summary>
	/// practiceIndex must be below the array length (four by default). practiceDict is forwarded as
	/// given and is not derived from practice_lvs, so the caller keeps the two in step.
	/// </summary>
	public void SetPracticeLevel(string index, int practiceIndex, int level, Dictionary<string, int> practiceDict)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		m_PartyTest.character.GetData(index).practice_lvs[practiceIndex] = level;
		MonoBehaviourSingleton<DataManager>.Instance.SetFakePracticeData(m_PartyTest.character.GetData(index).id, practiceDict);
		SaveParty();
	}

	/// <summary>
	/// Only updates and saves; skill levels are not forwarded to DataManager here.
	/// </summary>
	public void SetSkillLevel(string index, int skillIndex, int level)
	{
		if (m_PartyTest == null)
		{
			Load();
		}
		m_PartyTest.character.GetData(index).skill_lvs[skillIndex] = level;
		SaveParty();
	}

	/// <summary>
	/// Chain: Convert_Editor_Data, then OnConvert, then Editor_Data, then OnMaster_Data, then
	/// GetCustomMasterData and ReplaceMasterData. action rides along as userData.
	/// </summary>
	public void GetMasterData(UnityAction action = null)
	{
		// The lock is released only in ReplaceMasterData, which every success and failure path
		// below reaches.
		MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
		MonoBehaviourSingleton<GameAPI>.Instance.Convert_Editor_Data(OnConvert, true, action);
	}

	/// <summary>
	/// Same chain as GetMasterData without the conversion step.
	/// </summary>
	public void GetEditorData(UnityAction action = null)
	{
		MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
		MonoBehaviourSingleton<GameAPI>.Instance.Editor_Data(OnMaster_Data, true, action);
	}

	/// <summary>
	/// On failure, the button lock set by the caller is released and action does not run.
	/// </summary>
	private void OnConvert(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			// userData is the caller's action, possibly null, handed on unchanged.
			UnityAction action = (UnityAction)userData;
			MonoBehaviourSingleton<GameAPI>.Instance.Editor_Data(OnMaster_Data, true, action);
		}
		else
		{
			ReplaceMasterData();
		}
	}

	/// <summary>
	/// Needs m_PartyTest loaded, since it is read without a null check. Each slot is turned into
	/// nested Hashtables, encoded with MiniJSON and stored under "party", overwriting the previous
	/// save.
	/// </summary>
	public void SaveParty()
	{
		Hashtable characterTable = new Hashtable();
		foreach (string key in m_PartyTest.character.data_Dict.Keys)
		{
			Hashtable equipmentTable = new Hashtable();
			// Reads fixed keys "0" to "5", so every slot must have all six equipment entries, and
			// likewise below for soul weapons and souls.
			for (int i = 0; i < 6; i++)
			{
				equipmentTable.Add(i.ToString(), new Hashtable
				{
					{
						"level",
						m_PartyTest.character.GetData(key).equipment.GetData(i.ToString()).level
					},
					{
						"star_lv",
						m_PartyTest.character.GetData(key).equipment.GetData(i.ToString()).star_lv
					},
					{
						"quality_lv",
						m_PartyTest.character.GetData(key).equipment.GetData(i.ToString()).quality_lv
					}
				});
			}
			Hashtable soulWeaponTable = new Hashtable();
			for (int j = 0; j < 6; j++)
			{
				soulWeaponTable.Add(j.ToString(), new Hashtable
				{
					{
						"lv",
						m_PartyTest.character.GetData(key).soulWeapon.GetData(j.ToString()).lv
					},
					{
						"id",
						m_PartyTest.character.GetData(key).soulWeapon.GetData(j.ToString()).id
					},
					{
						"space",
						m_PartyTest.character.GetData(key).soulWeapon.GetData(j.ToString()).space
					}
				});
			}
			Hashtable soulTable = new Hashtable();
			for (int k = 0; k < 6; k++)
			{
				soulTable.Add(k.ToString(), new Hashtable
				{
					{
						"lv",
						m_PartyTest.character.GetData(key).soul.GetData(k.ToString()).lv
					},
					{
						"id",
						m_PartyTest.character.GetData(key).soul.GetData(k.ToString()).id
					},
					{
						"space",
						m_PartyTest.character.GetData(key).soul.GetData(k.ToString()).space
					}
				});
			}
			// Obscured values are cast to plain string and int so the JSON holds ordinary values;
			// other is left out.
			characterTable.Add(key, new Hashtable
			{
				{
					"id",
					(string)m_PartyTest.character.GetData(key).id
				},
				{
					"level",
					(int)m_PartyTest.character.GetData(key).level
				},
				{
					"star_lv",
					(int)m_PartyTest.character.GetData(key).star_lv
				},
				{
					"quality_lv",
					(int)m_PartyTest.character.GetData(key).quality_lv
				},
				{
					"favorite_lv",
					(int)m_PartyTest.character.GetData(key).favorite_lv
				},
				{
					"equipment",
					equipmentTable
				},
				{
					"skill_lvs",
					ConvertToIntArray(m_PartyTest.character.GetData(key).skill_lvs)
				},
				{
					"practice_lvs",
					ConvertToIntArray(m_PartyTest.character.GetData(key).practice_lvs)
				},
				{
					"fate",
					m_PartyTest.character.GetData(key).fate
				},
				{
					"soulWeapon",
					soulWeaponTable
				},
				{
					"soul",
					soulTable
				}
			});
		}
		Hashtable saveTable = new Hashtable();
		saveTable.Add("character", characterTable);
		// The table is encoded once for the log and once more for storage.
		Debug.Log("SaveTable : " + MiniJSON.jsonEncode(saveTable));
		PlayerPrefs.SetString("party", MiniJSON.jsonEncode(saveTable));
	}

	private void Update()
	{
		// F1 only toggles the popup when it already exists and is active; an inactive popup is not
		// opened.
		if (Input.GetKeyUp(KeyCode.F1))
		{
			Popup_EditorTest popPanelScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest);
			if (popPanelScript != null && popPanelScript.gameObject.activeSelf)
			{
				// IsHide decides the direction: a hidden popup is shown, a visible one hidden.
				if (popPanelScript.IsHide)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest).Show();
				}
				else
				{
					MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest).Hide();
				}
			}
		}
	}

	/// <summary>
	/// Assigns each listed table field of the editor data onto the master data; tables not listed
	/// keep their master values. Then it unlocks and runs action.
	/// </summary>
	private void GetCustomMasterData(UnityAction action = null)
	{
		GameAPI gameAPI = MonoBehaviourSingleton<GameAPI>.Instance;
		gameAPI.GetMaster_Data().skill_data = gameAPI.GetEditor_Data().skill_data;
		gameAPI.GetMaster_Data().char_skill_data = gameAPI.GetEditor_Data().char_skill_data;
		gameAPI.GetMaster_Data().skill_level_data = gameAPI.GetEditor_Data().skill_level_data;
		gameAPI.GetMaster_Data().effect_data = gameAPI.GetEditor_Data().effect_data;
		gameAPI.GetMaster_Data().status_data = gameAPI.GetEditor_Data().status_data;
		gameAPI.GetMaster_Data().equip_data = gameAPI.GetEditor_Data().equip_data;
		gameAPI.GetMaster_Data().equip_quality_data = gameAPI.GetEditor_Data().equip_quality_data;
		gameAPI.GetMaster_Data().equip_level_data = gameAPI.GetEditor_Data().equip_level_data;
		gameAPI.GetMaster_Data().equip_rarity_data = gameAPI.GetEditor_Data().equip_rarity_data;
		gameAPI.GetMaster_Data().role_ambiguous_value_data = gameAPI.GetEditor_Data().role_ambiguous_value_data;
		gameAPI.GetMaster_Data().intimacy_lv_data = gameAPI.GetEditor_Data().intimacy_lv_data;
		gameAPI.GetMaster_Data().formula_table_data = gameAPI.GetEditor_Data().formula_table_data;
		gameAPI.GetMaster_Data().practice_data = gameAPI.GetEditor_Data().practice_data;
		gameAPI.GetMaster_Data().guardian_data = gameAPI.GetEditor_Data().guardian_data;
		gameAPI.GetMaster_Data().guardian_lv_data = gameAPI.GetEditor_Data().guardian_lv_data;
		gameAPI.GetMaster_Data().soul_elc_data = gameAPI.GetEditor_Data().soul_elc_data;
		gameAPI.GetMaster_Data().soul_number_data = gameAPI.GetEditor_Data().soul_number_data;
		gameAPI.GetMaster_Data().soul_quench_data = gameAPI.GetEditor_Data().soul_quench_data;
		gameAPI.GetMaster_Data().soul_star_data = gameAPI.GetEditor_Data().soul_star_data;
		gameAPI.GetMaster_Data().stage_data = gameAPI.GetEditor_Data().stage_data;
		gameAPI.GetMaster_Data().stage_type_data = gameAPI.GetEditor_Data().stage_type_data;
		gameAPI.GetMaster_Data().enemy_group_data = gameAPI.GetEditor_Data().enemy_group_data;
		gameAPI.GetMaster_Data().area_box_data = gameAPI.GetEditor_Data().area_box_data;
		gameAPI.GetMaster_Data().star_box_data = gameAPI.GetEditor_Data().star_box_data;
		gameAPI.GetMaster_Data().area_data = gameAPI.GetEditor_Data().area_data;
		gameAPI.GetMaster_Data().character_data = gameAPI.GetEditor_Data().character_data;
		gameAPI.GetMaster_Data().user_level_data = gameAPI.GetEditor_Data().user_level_data;
		gameAPI.GetMaster_Data().char_rarity_data = gameAPI.GetEditor_Data().char_rarity_data;
		gameAPI.GetMaster_Data().char_level_data = gameAPI.GetEditor_Data().char_level_data;
		gameAPI.GetMaster_Data().char_quality_data = gameAPI.GetEditor_Data().char_quality_data;
		gameAPI.GetMaster_Data().char_equip_data = gameAPI.GetEditor_Data().char_equip_data;
		gameAPI.GetMaster_Data().power_table_data = gameAPI.GetEditor_Data().power_table_data;
		gameAPI.GetMaster_Data().skill_power_table_data = gameAPI.GetEditor_Data().skill_power_table_data;
		gameAPI.GetMaster_Data().story_data = gameAPI.GetEditor_Data().story_data;
		gameAPI.GetMaster_Data().story_script_data = gameAPI.GetEditor_Data().story_script_data;
		ReplaceMasterData(action);
	}

	private void OnMaster_Data(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			// On success the action goes on to run after the copy; on failure it is dropped and
			// only the lock is released.
			UnityAction action = (UnityAction)userData;
			GetCustomMasterData(action);
		}
		else
		{
			ReplaceMasterData();
		}
	}

	/// <summary>
	/// Only releases the button lock and invokes action when it is not null.
	/// </summary>
	private void ReplaceMasterData(UnityAction action = null)
	{
		MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
		action?.Invoke();
	}

	/// <summary>
	/// Each ObscuredInt converts implicitly to int; a null array throws on Length.
	/// </summary>
	private int[] ConvertToIntArray(ObscuredInt[] target)
	{
		int[] array = new int[target.Length];
		for (int i = 0; i < target.Length; i++)
		{
			array[i] = target[i];
		}
		return array;
	}

	/// <summary>
	/// Builds from PlayerPrefs JSON when Utility.StringCheck accepts it, otherwise builds defaults,
	/// and saves in both cases.
	/// </summary>
	private PartyTest LoadPartyData()
	{
		string savedParty = PlayerPrefs.GetString("party", string.Empty);
		if (Utility.StringCheck(savedParty))
		{
			// Assigned to the field before the replay so the setters called below see a loaded
			// party and do not call Load again.
			m_PartyTest = (PartyTest)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(savedParty, typeof(PartyTest));
			foreach (string key in m_PartyTest.character.data_Dict.Keys)
			{
				// Empty slots are not replayed, so their bonus is not computed.
				if (m_PartyTest.character.GetData(key).id != "0")
				{
					string characterId = m_PartyTest.character.GetData(key).id;
					foreach (string soulWeaponKey in m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Keys)
					{
						// Each replayed entry goes through the public setter, which also saves, so
						// a full slot saves once per accepted entry.
						SetSoulWeapon(key, m_PartyTest.character.GetData(key).soulWeapon.GetData(soulWeaponKey).id, m_PartyTest.character.GetData(key).soulWeapon.GetData(soulWeaponKey).lv, m_PartyTest.character.GetData(key).soulWeapon.GetData(soulWeaponKey).space);
					}
					foreach (string soulKey in m_PartyTest.character.GetData(key).soul.data_Dict.Keys)
					{
						SetSoul(key, m_PartyTest.character.GetData(key).soul.GetData(soulKey).id, m_PartyTest.character.GetData(key).soul.GetData(soulKey).lv, m_PartyTest.character.GetData(key).soul.GetData(soulKey).space);
					}
					// Practice levels are matched to value types by position. The n-th key of
					// value_type takes practice_lvs[n]; a key past the saved levels (the default has
					// 4) takes 0.
					ApiGenerator.Dict<APIClass.Master_Data.Practice_Data> practice_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().practice_data;
					if (practice_data.ContainsKey(characterId))
					{
						Dictionary<string, int> practiceDict = new Dictionary<string, int>();
						int practiceIndex = 0;
						foreach (string valueTypeKey in practice_data.GetData(characterId).value_type.data_Dict.Keys)
						{
							practiceDict.Add(valueTypeKey, practiceIndex < m_PartyTest.character.GetData(key).practice_lvs.Length ? (int)m_PartyTest.character.GetData(key).practice_lvs[practiceIndex] : 0);
							practiceIndex++;
						}
						MonoBehaviourSingleton<DataManager>.Instance.SetFakePracticeData(characterId, practiceDict);
					}
					// Fate and bonus are replayed after souls and practice for every non-empty
					// slot.
					MonoBehaviourSingleton<DataManager>.Instance.SetFakeFate(characterId, m_PartyTest.character.GetData(key).fate);
					SetOther(key);
				}
			}
		}
		else
		{
			// Default party: five empty slots "0" to "4", each with six equipment, soul weapon and
			// soul entries.
			m_PartyTest = new PartyTest();
			m_PartyTest.character = new ApiGenerator.Dict<PartyTest.Character>();
			m_PartyTest.character.data_Dict = new Dictionary<string, object>();
			m_PartyTest.character.data_Dict.Add("0", GetNewCharacter());
			m_PartyTest.character.data_Dict.Add("1", GetNewCharacter());
			m_PartyTest.character.data_Dict.Add("2", GetNewCharacter());
			m_PartyTest.character.data_Dict.Add("3", GetNewCharacter());
			m_PartyTest.character.data_Dict.Add("4", GetNewCharacter());
			foreach (string key in m_PartyTest.character.data_Dict.Keys)
			{
				// Counters give the entries under keys "0" to "5" spaces 0 to 5 in order.
				int soulWeaponSpace = 0;
				int soulSpace = 0;
				m_PartyTest.character.GetData(key).equipment = new ApiGenerator.Dict<PartyTest.Equipment>();
				m_PartyTest.character.GetData(key).equipment.data_Dict = new Dictionary<string, object>();
				m_PartyTest.character.GetData(key).equipment.data_Dict.Add("0", GetNewEquipment());
				m_PartyTest.character.GetData(key).equipment.data_Dict.Add("1", GetNewEquipment());
				m_PartyTest.character.GetData(key).equipment.data_Dict.Add("2", GetNewEquipment());
				m_PartyTest.character.GetData(key).equipment.data_Dict.Add("3", GetNewEquipment());
				m_PartyTest.character.GetData(key).equipment.data_Dict.Add("4", GetNewEquipment());
				m_PartyTest.character.GetData(key).equipment.data_Dict.Add("5", GetNewEquipment());
				m_PartyTest.character.GetData(key).soulWeapon = new ApiGenerator.Dict<PartyTest.SoulWeapon>();
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict = new Dictionary<string, object>();
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Add("0", GetNewSoulWeapon(soulWeaponSpace++));
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Add("1", GetNewSoulWeapon(soulWeaponSpace++));
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Add("2", GetNewSoulWeapon(soulWeaponSpace++));
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Add("3", GetNewSoulWeapon(soulWeaponSpace++));
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Add("4", GetNewSoulWeapon(soulWeaponSpace++));
				m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Add("5", GetNewSoulWeapon(soulWeaponSpace++));
				m_PartyTest.character.GetData(key).soul = new ApiGenerator.Dict<PartyTest.Soul>();
				m_PartyTest.character.GetData(key).soul.data_Dict = new Dictionary<string, object>();
				m_PartyTest.character.GetData(key).soul.data_Dict.Add("0", GetNewSoul(soulSpace++));
				m_PartyTest.character.GetData(key).soul.data_Dict.Add("1", GetNewSoul(soulSpace++));
				m_PartyTest.character.GetData(key).soul.data_Dict.Add("2", GetNewSoul(soulSpace++));
				m_PartyTest.character.GetData(key).soul.data_Dict.Add("3", GetNewSoul(soulSpace++));
				m_PartyTest.character.GetData(key).soul.data_Dict.Add("4", GetNewSoul(soulSpace++));
				m_PartyTest.character.GetData(key).soul.data_Dict.Add("5", GetNewSoul(soulSpace++));
			}
		}
		// Runs on both branches, so fresh defaults are persisted at once and loaded data is
		// written back after replay.
		SaveParty();
		return m_PartyTest;
	}

	/// <summary>
	/// Empty slot at level 1; the seventh skill level starts at 0 while the other six start at 1.
	/// </summary>
	private PartyTest.Character GetNewCharacter()
	{
		return new PartyTest.Character
		{
			id = "0",
			level = 1,
			star_lv = 1,
			quality_lv = 1,
			favorite_lv = 1,
			skill_lvs = new ObscuredInt[7] { 1, 1, 1, 1, 1, 1, 0 },
			practice_lvs = new ObscuredInt[4] { 0, 0, 0, 0 },
			fate = new bool[6]
		};
	}

	private PartyTest.Equipment GetNewEquipment()
	{
		return new PartyTest.Equipment
		{
			level = 1,
			star_lv = 0,
			quality_lv = 1
		};
	}

	/// <summary>
	/// Empty soul weapon at level 0 in the given space.
	/// </summary>
	private PartyTest.SoulWeapon GetNewSoulWeapon(int space)
	{
		return new PartyTest.SoulWeapon
		{
			id = string.Empty,
			lv = 0,
			space = space
		};
	}

	/// <summary>
	/// Empty soul at level 1 in the given space.
	/// </summary>
	private PartyTest.Soul GetNewSoul(int space)
	{
		return new PartyTest.Soul
		{
			id = string.Empty,
			lv = 1,
			space = space
		};
	}

	protected override void OnAwake()
	{
		// Keeps this manager, and the party it holds, alive across scene loads.
		Object.DontDestroyOnLoad(base.gameObject);
	}
}
