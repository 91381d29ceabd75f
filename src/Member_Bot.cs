/*
 * Bottom character roster panel. In spawns a pooled entry for each unit the player owns,
 * highlights the selected id and hands the list to fold_Scroll, which calls Listener to wire each
 * entry's click. If unit data has not been loaded yet, In requests it, preloads every head asset,
 * and PreLoadDone then builds the same list and finishes opening. Clicking an entry sends its id
 * to the main panel of whichever game panel is current and moves the highlight. The sort buttons
 * rebuild the list in an order returned by DataManager, and OnOut closes the sort list and returns
 * entries to the pool.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using APIClass;
using System.Collections.Generic;

public class Member_Bot : GamePanel
{
	/// <summary>
	/// This is passed to the pool as the target for every spawned entry.
	/// </summary>
	public GameObject character_Obj;

	public GameObject sort_Obj, sortMask_Obj;

	public GameObject party_Btn, power_Btn, rarity_Btn, level_Btn, star_Btn, quality_Btn;

    /// <summary>
    /// Id of the highlighted character. It is set by SetCharacteID before opening and updated on
    /// each character click.
    /// </summary>
    private string m_id;

    private readonly string CHARACTER_OBJ = "Member_Bottom";

	/// <summary>
	/// Live spawned entries. It is filled by In, PreLoadDone and sorting, and emptied through
	/// DespawnList.
	/// </summary>
	private List<GameObject> m_CharacterList = new List<GameObject>();
    public FoldScroll fold_Scroll;

	private void Awake()
	{
		// Plain assignment replaces any earlier handler. All six sort buttons share the
		// one-argument OnClick, which tells them apart by reference.
		EventListener.Get(party_Btn).onClick = OnClick;
		EventListener.Get(power_Btn).onClick = OnClick;
		EventListener.Get(rarity_Btn).onClick = OnClick;
		EventListener.Get(level_Btn).onClick = OnClick;
		EventListener.Get(star_Btn).onClick = OnClick;
		EventListener.Get(quality_Btn).onClick = OnClick;
        EventListener.Get(sort_Obj).onClick = OnClickSort;
        EventListener.Get(sortMask_Obj).onClick = OnClickSort;

        // Button labels come from Localization string keys.
        party_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000042");
        power_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000043");
        rarity_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000044");
        level_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000045");
        star_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000046");
        quality_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000047");
    }

	/// <summary>
	/// Entries appear in the key order of the unit dictionary.
	/// </summary>
	public override void In()
	{
		
        if (GameAPI.Instance.GetPlayer_Unit() != null)
        {

            foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                GameObject mChar = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);

                mChar.name = key;

                mChar.GetComponent<CharacterFrame>().SetInfo(key + "");
                
                if (m_id == key)
                {
                    mChar.transform.Find("Select_Image").gameObject.SetActive(true);
                }
                else
                {
                    mChar.transform.Find("Select_Image").gameObject.SetActive(false);
                }
                
            }
            
            // fold_Scroll calls Listener for entries so that their clicks reach OnClick.
            fold_Scroll.Populate(m_CharacterList, Listener);

            // base.In runs only after the list is built. On the loading path it runs from
            // PreLoadDone instead.
            base.In();
        }
        else
        {
            // The panel stays unopened until OnPlayerUnit gets the answer.
            GameAPI.Instance.Player_Unit(OnPlayerUnit);
        }
        

	}

    protected override void OnOut()
    {
        // The sort list is snapped shut by scaling it to zero rather than by animation. The flag
        // is reset so the next toggle opens it.
        isOpenSort = false;
        sortlist_obj.transform.localScale = Vector3.zero;
        foreach (GameObject go in m_CharacterList)
        {
            // Unit data is cleared before the entries go back to the pool.
            go.GetComponent<CharacterFrame>().ClearUnitData();
        }


        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
    }


    /// <summary>
    /// Only entries whose ID matches are refreshed; the other entries are untouched.
    /// </summary>
    public void ResetUnitData(string id)
    {
        foreach (GameObject go in m_CharacterList)
        {
            if (go.GetComponent<CharacterFrame>().ID == id)
            {
                go.GetComponent<CharacterFrame>().SetInfo(id);
            }
        }
    }

    public void SetCharacteID(string id)
    {
        m_id = id;
    }

    /// <summary>
    /// Character click. The id is routed by the type of the current game panel; for other panel
    /// types only the highlight changes.
    /// </summary>
    private void OnClick(string id, GameObject obj)
    {

        if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Equip)
        {
            PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(id);
        }

        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Forging)
        {
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(id);
            // The current page is applied again so that it redraws for the newly chosen character.
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetPageType(PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).nowPage);
        }
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Practice)
        {
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Practice, ENUM.PanelType.Main, id);
        }
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Soul)
        {
            // Soul and SoulWeapon take the id as an int through Utility.LoadInt.
            PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(Utility.LoadInt(id));
        }
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SoulWeapon)
        {
            // Clicking the character already in focus does nothing here. Otherwise, after the
            // refresh, a focused weapon is selected again with false passed.
            if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter != Utility.LoadInt(id))
            {
                PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(Utility.LoadInt(id));


                if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData != null)
                {
                    PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData, false);
                }
            }
        }
        
		// Exactly one entry, the one whose ID equals the clicked id, keeps its Select_Image.
		foreach (GameObject mObj in m_CharacterList)
		{
            mObj.transform.Find("Select_Image").gameObject.SetActive(mObj.GetComponent<CharacterFrame>().ID == id);
		}

		m_id = id;
	}

    /// <summary>
    /// On success, every unit's head is queued and then preloaded before the list is built. On
    /// failure the previous panel is shown instead.
    /// </summary>
    private void OnPlayerUnit(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess == true)
        {
            Player_Unit mPunit = GameAPI.Instance.GetPlayer_Unit();
            foreach (string key in mPunit.unit_data.data_Dict.Keys)
            {

                AssetBundleManager.Instance.LoadCharacterHead(key);
            }

            AssetBundleManager.Instance.Preload(delegate ()
            {
                PreLoadDone();

            });
        }
        else
        {
            PanelManager.Instance.ShowPreviousPanel();
        }
    }

    /// <summary>
    /// This builds the list the same way In does when unit data is already present, then completes
    /// opening.
    /// </summary>
    private void PreLoadDone()
    {
        Player_Unit mPunit = GameAPI.Instance.GetPlayer_Unit();
        foreach (string key in mPunit.unit_data.data_Dict.Keys)
        {
            GameObject mChar = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);

            mChar.name = key;

            mChar.GetComponent<CharacterFrame>().SetInfo(key + "");

            if (m_id == key)
            {
                mChar.transform.Find("Select_Image").gameObject.SetActive(true);
            }
            else
            {
                mChar.transform.Find("Select_Image").gameObject.SetActive(false);
            }

        }

        fold_Scroll.Populate(m_CharacterList, Listener);

        base.In();
    }
    /// <summary>
    /// Called by fold_Scroll for entries, so that each entry forwards its click to the string-id
    /// OnClick.
    /// </summary>
    private void Listener(GameObject go, int index)
    {

        go.GetComponent<CharacterFrame>().onClick = OnClick;
    }
    //排序
    void OnClick(GameObject btn)
    {
        // The current entries are cleared and despawned, and the scroll is emptied, before the
        // list is rebuilt in the new order.
        foreach (GameObject go in m_CharacterList)
        {
            go.GetComponent<CharacterFrame>().ClearUnitData();
        }


        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
        fold_Scroll.Clear();
        // Sort keys: party 1, power 2, rarity 3, level 4, star 5, quality 6. Any other object
        // leaves 0.
        int i=0;
        if (party_Btn == btn)
        {
            i = 1;
        }
        else if (power_Btn == btn)
        {
            i = 2;
        }
        else if (rarity_Btn == btn)
        {
            i = 3;
        }
        else if (level_Btn == btn)
        {
            i = 4;
        }
        else if (star_Btn == btn)
        {
            i = 5;
        }
        else if(quality_Btn == btn)
        {
            i = 6;
        }

        // DataManager returns the unit ids in order for key i, and entries are spawned in that
        // order.
        List<string> mUnitIDList = DataManager.Instance.SortUnitByType(i);

        foreach (string key in mUnitIDList)
        {
            GameObject mChar = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);

            mChar.name = key;

            mChar.GetComponent<CharacterFrame>().SetInfo(key + "");

            // The highlight on m_id is kept across re-sorting.
            if (key == m_id)
            {
                mChar.transform.Find("Select_Image").gameObject.SetActive(true);
            }
            else
            {
                mChar.transform.Find("Select_Image").gameObject.SetActive(false);
            }

        }

        fold_Scroll.Populate(m_CharacterList, Listener);

    }
    //排序列表
    public GameObject sortlist_obj;

    /// <summary>
    /// Tracks whether the sort list is open. It flips on every sort-toggle click.
    /// </summary>
    private bool isOpenSort = false;

    void OnClickSort(GameObject btn)
    {
        // Both the sort button and its mask toggle here, so clicking the mask closes an open list.
        // Each click plays the UI sound and then the open or close animation.
        isOpenSort = !isOpenSort;
        AudioManager.Instance.PlayEffect("sys_ui_con02");
		if (isOpenSort)
		{
			sortlist_obj.GetComponent<Animation>().Play("CommonIn");
		}
		else
		{
			    sortlist_obj.GetComponent<Animation>().Play("CommonOut");  
		}

    }
}
