/*
 * Drives one soul cell in the soul list of the Soul_Main panel and carries out the equip, replace
 * or remove action that the cell's status allows. SetQuenchInfo must run first: it stores the soul
 * data and status, redraws the cell and wires clicks to OnClick. OnClick makes this the only
 * selected cell and reports it to Soul_Main. ActionMove then branches on status. The GameAPI
 * callbacks write the result into GameAPI's cached soul list, refresh Soul_Main and reselect this
 * cell.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class QuenchObj : MonoBehaviour, IReset
{
    /// <summary>
    /// Icon slot for the soul; SetQuenchInfo binds its click to OnClick, and Reset forwards to it.
    /// </summary>
    public Item_OneSlot2 mSoulItem;

    public GameObject selectFrame_Image;
    public GameObject equipedFrame_Image;

    /// <summary>
    /// Set only by SetQuenchInfo; ActionMove and every callback read id, unit_id, space and item_id
    /// from it.
    /// </summary>
    public APIClass.Player_Get_Soul_List.Soul_Data mData;

    /// <summary>
    /// Status code from 0 to 5 that picks the tint and frame in SetQuenchInfo and the branch in
    /// ActionMove; other values get a normal cell and no action.
    /// </summary>
    public int status;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Reset()
    {
        mSoulItem.Reset();
    }

    public void SetQuenchInfo(APIClass.Player_Get_Soul_List.Soul_Data mdata,int statu)
    {
        // Tint and frames are reset first so that a cell drawn earlier as gray or equipped does
        // not keep that look when it gets new data.
        Utility.SetColor(mSoulItem.gameObject.transform, Color.white);
        // The Collider child is set back to fully transparent after the item is tinted, and again
        // after the gray tint below.
        Utility.SetColor(mSoulItem.transform.Find("Collider"), new Color(0f,0f,0f,0f));
        selectFrame_Image.SetActive(false);
        equipedFrame_Image.SetActive(false);
        mData = mdata;
        status=statu;
        mSoulItem.SetInfo(mdata.item_id, 0,mdata.star, ENUM.ItemOneSlotType.Item, OnClick);

        if(status==0)//不能選擇 灰色
        {
            Utility.SetColor(mSoulItem.gameObject.transform, Color.gray);
            Utility.SetColor(mSoulItem.gameObject.transform.Find("Collider"), new Color(0f, 0f, 0f, 0f));
        }
        else if(status==5)//已裝置
        {
            equipedFrame_Image.SetActive(true);
        }
    }

    public void OnClick()
    {
        // Clearing every cell's selection before setting this one's keeps at most one cell
        // selected.
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).CloseAllQuenchSelect();
        SetSelect(true);

        // Soul_Main receives this cell's status and this cell's GameObject, presumably so its
        // action button can call back into ActionMove.
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetQuenchActionBtn(status);
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetSelectSoul(this.gameObject);
    }

    public void SetSelect(bool isOn)
    {
        selectFrame_Image.SetActive(isOn);
    }

    public void ActionMove()
    {
        // The target character is read when the action runs, so it follows whichever character is
        // focused at that moment.
        int SelfCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
        switch (status) {
            case 1://裝備狀態 可以直接裝置
                // Status 1 sends mode 1 with the focused character's empty slot from
                // GetSoulEmptySpace.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(SelfCharacter, mData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(SelfCharacter), OnPlayerSoulEquiped);
                break;
            case 2://Sort_num占用 可以覆蓋&替換
                // Status 2 asks for confirmation first; the popup names the character that holds
                // the soul now, through mData.unit_id, and the soul's item name. Confirming starts
                // the two-call chain in ConfirmEquip, and cancelling only closes the popup.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(mData.unit_id.ToString()).name.ToString()), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mData.item_id)), ConfirmEquip, () =>
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                });
                break;
            case 3://裝備狀態滿備用 可以直接替換
                ChangeStatusToReplace();
                break;
            case 4://裝備狀態滿 Sort_num占用 確認是否要覆蓋&替換
                // Status 4 shows the same confirmation, but confirming goes to
                // ChangeStatusToReplace and makes no server call.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(mData.unit_id.ToString()).name.ToString()), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mData.item_id)), ChangeStatusToReplace, () =>
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                });
                break;
            case 5://已裝置 解除
                // Status 5 sends mode 2 with the soul's current slot, mData.space; on success
                // OnRemoveSoulEquiped sets unit_id to 0.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(SelfCharacter, mData.id, 2, mData.space, OnRemoveSoulEquiped);
                break;
        }
        
    }

    /// <summary>
    /// If isSuccess is false, this callback and the other three ignore the result and update
    /// nothing.
    /// </summary>
    private void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int SelfCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            // The cached entry for this soul gets a slot from a new GetSoulEmptySpace call and the
            // focused character as its owner. Soul_Main then redraws the character and both power
            // values for nowQuenchGroup.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(SelfCharacter);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = SelfCharacter;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(SelfCharacter);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetQuenchPower(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetStarPower(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowQuenchGroup);
            // OnClick runs again so that the selection and the action button match the cell after
            // the change.
            OnClick();
        }
    }
    private void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int SelfCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            // Only unit_id is cleared; space keeps its old value in the cache.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = 0;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(SelfCharacter);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetQuenchPower(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetStarPower(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowQuenchGroup);
            OnClick();
        }
    }

    //替換 狀態2用
    private void ConfirmEquip()
    {
        // The first step of the status 2 replace takes the soul off the character that holds it
        // (mData.unit_id, slot mData.space), not off the focused one.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mData.unit_id, mData.id, 2, mData.space, OnRemoveEquip);
    }
    private void OnRemoveEquip(bool isSuccess, int errorCode, object mobj)
    {
        if(isSuccess)
        {
            int SelfCharacter= MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = 0;
            // Once the removal succeeds, the owner is cleared in the cache and the soul is
            // equipped to the focused character's empty slot; OnSetEquip completes the chain.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(SelfCharacter, mData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(SelfCharacter), OnSetEquip);
        }
    }
    private void OnSetEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int SelfCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            // The confirmation popup stays open through both server calls and closes only here,
            // after the second call succeeds.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(SelfCharacter);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = SelfCharacter;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(SelfCharacter);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetQuenchPower(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetStarPower(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowQuenchGroup);
            OnClick();
        }
    }

    //狀態為滿 & Sort_num有裝備 => 直接改狀態為替換
    private void ChangeStatusToReplace()
    {
        // Soul_Main receives the current owner and the soul id to switch to replace mode; the
        // popup is closed afterward, and when status 3 calls this with no popup open, the close
        // call is still made.
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).StatusToReplace(mData.unit_id, mData.id);
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
    }
}
