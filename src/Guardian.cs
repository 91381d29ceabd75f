/*
 * Lists every guardian from master data as a pooled row, reading the player's state for each one.
 * A row with no player state is locked. Showing the panel first fetches Player_Guardian and
 * preloads assets, and only then plays the base enter transition. Each unlock, level-up or use
 * request refetches the player's guardians and rebuilds all rows. Click handlers find the guardian
 * from the row's name, which SetGuardians sets to the id.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Guardian panel: one row per guardian of master guardian_data with the player's state (Player_Guardian).
/// A locked one is released for its lock item through Popup_GuardianReleaseConfirm; an unlocked one levels
/// up (the next guardian_lv_data row's gold) and can be put in use, the guardian the stage fights carry.
/// </summary>
public class Guardian : GamePanel
{
    public GameObject guardian_Obj;

    /// <summary>
    /// The pool key for the rows; spawning and despawning must use the same tag and list.
    /// </summary>
    private const string GUARDIAN_TAG = "GUARDIAN_OBJ";
    private List<GameObject> guardian_list = new List<GameObject>();

    public override void In()
    {
        // base.In is deferred until the data and assets arrive. If the request fails, only an
        // error shows and the panel never enters.
        GameAPI.Instance.Player_Guardian(OnPlayer_Guardian, true);
    }

    protected override void OnOut()
    {
        // Rows go back to the pool when the panel is hidden.
        PoolManager.Instance.DespawnList(GUARDIAN_TAG, guardian_list);
    }

    private void OnPlayer_Guardian(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            ShowError(errorCode);
            return;
        }
        SetGuardians();
        AssetBundleManager.Instance.Preload(delegate ()
        {
            base.In();
        });
    }

    private void SetGuardians()
    {
        // Despawning first lets a rebuild after a change replace the rows instead of adding more.
        PoolManager.Instance.DespawnList(GUARDIAN_TAG, guardian_list);
        APIClass.Master_Data master = GameAPI.Instance.GetMaster_Data();
        APIClass.Player_Guardian player = GameAPI.Instance.GetPlayer_Guardian();
        foreach (string id in master.guardian_data.data_Dict.Keys)
        {
            APIClass.Player_Guardian.Guardian_Data state = player.guardian_data != null && player.guardian_data.ContainsKey(id) ? player.guardian_data.GetData(id) : null;
            GameObject row = PoolManager.Instance.SpawnInList(GUARDIAN_TAG, guardian_Obj, guardian_list);
            // The click handler reads the id back from this name via the button's parent.
            row.name = id;
            Utility.GetComponent<Text>(row, "Name_Text").text = DataManager.Instance.GetCharacterName(master.guardian_data.GetData(id).char_id);
            AssetBundleManager.Instance.LoadGuardian(id, Utility.GetComponent<RawImage>(row, "Guardian_RawImage"));

            bool unlocked = state != null;
            bool inUse = unlocked && state.guardian_using == 1;
            // The next level's key, such as "5" for level 4. When guardian_lv_data has no row for
            // it, the level-up button and cost stay hidden. A locked guardian gets an empty key
            // and no level-up.
            string next = unlocked ? (state.lv + 1).ToString() : string.Empty;
            bool canLvUp = unlocked && master.guardian_lv_data.ContainsKey(next);
            Utility.GetComponent<Text>(row, "Lv_Text").text = unlocked ? "Lv." + state.lv : Localization.GetString("038000001");
            Utility.GetComponent<Text>(row, "Cost_Text").text = canLvUp ? ((int)master.guardian_lv_data.GetData(next).cost_gold).ToString() : string.Empty;
            SetButton(row, "Unlock_Btn", !unlocked, "038000002");
            SetButton(row, "LvUp_Btn", canLvUp, "038000003");
            // The use button is offered only for an unlocked guardian that is not already in use.
            SetButton(row, "Use_Btn", unlocked && !inUse, "038000004");
            Utility.GetComponent<Text>(row, "Using_Text").text = inUse ? Localization.GetString("038000005") : string.Empty;
            row.SetActive(true);
        }
    }

    private void SetButton(GameObject row, string path, bool shown, string textKey)
    {
        GameObject btn = row.transform.Find(path).gameObject;
        Utility.GetComponent<Text>(btn, "Text").text = Localization.GetString(textKey);
        EventListener.Get(btn).onClick = OnClickFunction;
        btn.SetActive(shown);
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // The button sits directly under the row, so its parent's name is the guardian id set in
        // SetGuardians.
        int id = Utility.LoadInt(btn.transform.parent.name);
        if (btn.name == "Unlock_Btn")
        {
            // The request is wrapped in an action and handed to the confirm popup, not sent here.
            // On success, one lock item is taken from the local item count.
            UnityAction unlock = () => GameAPI.Instance.Player_Guardian_Unlock(id, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                    DataManager.Instance.DeductPlayerItem(GameAPI.Instance.GetMaster_Data().guardian_data.GetData(id.ToString()).lock_item, 1);
                OnChanged(isSuccess, errorCode, userData);
            }, true);
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuardianReleaseConfirm, id, unlock);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.GuardianReleaseConfirm);
        }
        else if (btn.name == "LvUp_Btn")
        {
            GameAPI.Instance.Player_Guardian_Lv_Up(id, (isSuccess, errorCode, userData) =>
            {
                // The gold spent shows in the top bar.
                if (isSuccess)
                    GameManager.Instance.Player_Me(null);
                OnChanged(isSuccess, errorCode, userData);
            }, true);
        }
        else if (btn.name == "Use_Btn")
        {
            GameAPI.Instance.Player_Guardian_Using(id, OnChanged, true);
        }
    }

    /// <summary>
    /// The guardians are read again after each change, the cached Player_Guardian with them.
    /// </summary>
    private void OnChanged(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            ShowError(errorCode);
            return;
        }
        // If this refetch fails, the rows stay as they were and no error is shown.
        GameAPI.Instance.Player_Guardian((ok, code, data) =>
        {
            if (ok)
                SetGuardians();
        }, true);
    }

    private void ShowError(int errorCode)
    {
        // The error code itself is used as the translation key for the message text.
        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
    }
}
