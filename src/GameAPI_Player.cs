/*
 * Client calls for the player endpoints of the game server. Each public method packs its arguments
 * into a string-keyed dictionary (null for GET calls), wraps an optional reply handler with the
 * caller's callback and userData through createListenPack, and passes both to HttpRequestToServer
 * with an action constant, the HTTP verb and lockButton. Where a handler is given, it runs
 * JSONPopulate on pack.apiText, casts the result to the matching APIClass type and stores it in an
 * m-prefixed field; the matching Get method only returns that field, so it reflects the last reply
 * parsed. Calls built with a null handler parse and store nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;


public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
	/// <summary>
	/// Reports a quartz purchase by its gameorder string over POST; the parsed reply, holding
	/// is_first_topup, is kept for GetPlayer_Buy_Quartz_Result.
	/// </summary>
	public void Player_Buy_Quartz_Result(string gameorder, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Buy_Quartz_Result, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("gameorder", gameorder);
        			
		HttpRequestToServer(ACTION_PLAYER_BUY_QUARTZ_RESULT, reqData, RequestType.POST , words, lockButton);
	}

    /// <summary>
    /// Overwrites the stored reference on every reply, so only the newest purchase result can be
    /// read back.
    /// </summary>
    void OnPlayer_Buy_Quartz_Result(DataPack pack)
    {
		mPlayer_Buy_Quartz_Result = (APIClass.Player_Buy_Quartz_Result)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Quartz_Result));
	}
	
	/// <summary>
	/// Returns what the last OnPlayer_Buy_Quartz_Result stored; calling it sends no request.
	/// </summary>
	public APIClass.Player_Buy_Quartz_Result GetPlayer_Buy_Quartz_Result()
    {
		return mPlayer_Buy_Quartz_Result;
	}


	/// <summary>
	/// Buys a shop entry picked by shop_type and item_index; event_item and refresh_time go to the
	/// server as given. The handler is null, so only the callback sees the reply.
	/// </summary>
	public void Player_Buy_Shop_Item(int shop_type,int item_index,bool event_item,int refresh_time, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("shop_type", shop_type);
				reqData.Add("item_index", item_index);
				reqData.Add("event_item", event_item);
				reqData.Add("refresh_time", refresh_time);
        			
		HttpRequestToServer(ACTION_PLAYER_BUY_SHOP_ITEM, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Buys skill points with a GET that carries no parameters; nothing from the reply is kept on
	/// this class.
	/// </summary>
	public void Player_Buy_Skill_Point(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_BUY_SKILL_POINT, null, RequestType.GET , words, lockButton);
	}


	/// <summary>
	/// Buys the pack for one VIP level; whether a level's pack was bought can be read back later
	/// through Player_Query_Vip_Pack.
	/// </summary>
	public void Player_Buy_Vip_Pack(int vip_lv, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("vip_lv", vip_lv);
        			
		HttpRequestToServer(ACTION_PLAYER_BUY_VIP_PACK, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Creates a player on the server chosen by server_number; nothing from the reply is stored
	/// here.
	/// </summary>
	public void Player_Create(string server_number, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				// platform_id and token_9s are not parameters: they are read from the GameAPI
				// singleton's PlatformID and Token at call time, so those must be set before this
				// call.
				reqData.Add("platform_id", GameAPI.Instance.PlatformID);
				reqData.Add("server_number", server_number);
				reqData.Add("token_9s", GameAPI.Instance.Token);
        			
		HttpRequestToServer(ACTION_PLAYER_CREATE, reqData, RequestType.POST , words, lockButton);
	}

	/// <summary>
	/// Enters stage_id with the given party number and support player uid; the reply with stage
	/// loot and support unit data is kept for GetPlayer_Enter_Stage.
	/// </summary>
	public void Player_Enter_Stage(string stage_id,int party_num,string support_uid, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Enter_Stage, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("stage_id", stage_id);
				reqData.Add("party_num", party_num);
				reqData.Add("support_uid", support_uid);
        			
		HttpRequestToServer(ACTION_PLAYER_ENTER_STAGE, reqData, RequestType.POST , words, lockButton);
	}

    /// <summary>
    /// Replaces the previous stage reply, so loot read through GetPlayer_Enter_Stage belongs to the
    /// latest stage entered.
    /// </summary>
    void OnPlayer_Enter_Stage(DataPack pack)
    {
		mPlayer_Enter_Stage = (APIClass.Player_Enter_Stage)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Enter_Stage));
	}
	
	public APIClass.Player_Enter_Stage GetPlayer_Enter_Stage()
    {
		return mPlayer_Enter_Stage;
	}


	/// <summary>
	/// Raises equipment quality for unit_id; quality_up_list is placed into the request as the
	/// array given, with no check on its length or on null.
	/// </summary>
	public void Player_Equip_Quality_Up(int unit_id,int[] quality_up_list, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("unit_id", unit_id);
				reqData.Add("quality_up_list", quality_up_list);
        			
		HttpRequestToServer(ACTION_PLAYER_EQUIP_QUALITY_UP, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Lowers the star level of the equipment slot chosen by equip_type on unit_id.
	/// </summary>
	public void Player_Equip_Star_Down(int unit_id,int equip_type, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("unit_id", unit_id);
				reqData.Add("equip_type", equip_type);
        			
		HttpRequestToServer(ACTION_PLAYER_EQUIP_STAR_DOWN, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Sends the same two fields as Player_Equip_Star_Down but to the star-up action.
	/// </summary>
	public void Player_Equip_Star_Up(int unit_id,int equip_type, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("unit_id", unit_id);
				reqData.Add("equip_type", equip_type);
        			
		HttpRequestToServer(ACTION_PLAYER_EQUIP_STAR_UP, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Sends the whole strengthen_list map as one request field; how its string keys and int arrays
	/// are encoded is left to HttpRequestToServer.
	/// </summary>
	public void Player_Equip_Strengthen(Dictionary<string,int[]> strengthen_list, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("strengthen_list", strengthen_list);
        			
		HttpRequestToServer(ACTION_PLAYER_EQUIP_STRENGTHEN, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// callback may be left out, so the soul weapon list can be refreshed just for later
	/// GetPlayer_Get_Lng_List reads.
	/// </summary>
	public void Player_Get_Lng_List(OnCallback callback = null, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Get_Lng_List, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_GET_LNG_LIST, null, RequestType.GET , words, lockButton);
	}

    /// <summary>
    /// After parsing, each entry gets its dictionary key written into id, so an entry handed around
    /// on its own still carries the key needed by Player_Lng_Equipped. Example: the entry under key
    /// "15" ends with id "15". Only a field of each value changes, not the key set, so writing
    /// inside the foreach over Keys is allowed. lng_data must be present in the reply: the loop
    /// dereferences it without a check.
    /// </summary>
    void OnPlayer_Get_Lng_List(DataPack pack)
    {
		mPlayer_Get_Lng_List = (APIClass.Player_Get_Lng_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Get_Lng_List));
		
		foreach(string key in mPlayer_Get_Lng_List.lng_data.data_Dict.Keys)
		{
			mPlayer_Get_Lng_List.lng_data.GetData(key).id = key;
		}
	}
	
	/// <summary>
	/// Returns the list as last parsed, ids already filled in by OnPlayer_Get_Lng_List.
	/// </summary>
	public APIClass.Player_Get_Lng_List GetPlayer_Get_Lng_List()
    {
		return mPlayer_Get_Lng_List;
	}


	/// <summary>
	/// Same shape as Player_Get_Lng_List but for souls; callback may be left out as well.
	/// </summary>
	public void Player_Get_Soul_List(OnCallback callback = null, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Get_Soul_List, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_GET_SOUL_LIST, null, RequestType.GET , words, lockButton);
	}

    /// <summary>
    /// Runs the same key-to-id copy as OnPlayer_Get_Lng_List on soul_data, so each Soul_Data knows
    /// its own key; soul_data must be present or the loop throws.
    /// </summary>
    void OnPlayer_Get_Soul_List(DataPack pack)
    {
		mPlayer_Get_Soul_List = (APIClass.Player_Get_Soul_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Get_Soul_List));
		
		foreach(string key in mPlayer_Get_Soul_List.soul_data.data_Dict.Keys)
		{
			mPlayer_Get_Soul_List.soul_data.GetData(key).id = key;
		}
		
	}
	
	/// <summary>
	/// Returns the soul list as last parsed, ids already filled in.
	/// </summary>
	public APIClass.Player_Get_Soul_List GetPlayer_Get_Soul_List()
    {
		return mPlayer_Get_Soul_List;
	}


	/// <summary>
	/// Fetches all guardians with a GET; the reply is kept for GetPlayer_Guardian.
	/// </summary>
	public void Player_Guardian(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Guardian, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN, null, RequestType.GET , words, lockButton);
	}

    /// <summary>
    /// Replaces the stored guardian map in full on each reply.
    /// </summary>
    void OnPlayer_Guardian(DataPack pack)
    {
		mPlayer_Guardian = (APIClass.Player_Guardian)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Guardian));
	}
	
	/// <summary>
	/// Returns the guardian map from the last reply; it does not reflect later level-up, unlock or
	/// use calls until Player_Guardian runs again.
	/// </summary>
	public APIClass.Player_Guardian GetPlayer_Guardian()
    {
		return mPlayer_Guardian;
	}


	/// <summary>
	/// Levels up guardian_id; this call stores nothing, so call Player_Guardian afterwards to see
	/// the new lv.
	/// </summary>
	public void Player_Guardian_Lv_Up(int guardian_id, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("guardian_id", guardian_id);
        			
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_LV_UP, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Unlocks guardian_id; like the other guardian changes it has no handler and stores no reply.
	/// </summary>
	public void Player_Guardian_Unlock(int guardian_id, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("guardian_id", guardian_id);
        			
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_UNLOCK, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Marks guardian_id as the one in use; guardian_using shows the change only after a later
	/// Player_Guardian.
	/// </summary>
	public void Player_Guardian_Using(int guardian_id, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("guardian_id", guardian_id);
        			
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_USING, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Fetches the item counts with a GET; the reply is kept for GetPlayer_Item.
	/// </summary>
	public void Player_Item(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Item, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_ITEM, null, RequestType.GET , words, lockButton);
	}

    /// <summary>
    /// Replaces the stored item map, so counts read later match this reply and not any sells or
    /// uses made since.
    /// </summary>
    void OnPlayer_Item(DataPack pack)
    {
		mPlayer_Item = (APIClass.Player_Item)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Item));
	}
	
	public APIClass.Player_Item GetPlayer_Item()
    {
		return mPlayer_Item;
	}


	/// <summary>
	/// Sends item_id and an int quantity to the fragment action; nothing from the reply is stored.
	/// </summary>
	public void Player_Item_Frag(string item_id,int quantity, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("item_id", item_id);
				reqData.Add("quantity", quantity);
        			
		HttpRequestToServer(ACTION_PLAYER_ITEM_FRAG, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Sells quantity of item_id; call Player_Item again to refresh the stored counts.
	/// </summary>
	public void Player_Item_Sell(string item_id,int quantity, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("item_id", item_id);
				reqData.Add("quantity", quantity);
        			
		HttpRequestToServer(ACTION_PLAYER_ITEM_SELL, reqData, RequestType.POST , words, lockButton);
	}

	/// <summary>
	/// quantity is taken as a string here, unlike the int quantity of Player_Item_Frag and
	/// Player_Item_Sell, and is placed in the request unchanged.
	/// </summary>
	public void Player_Item_Use(string item_id,string exchange_item_id,string quantity, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Item_Use, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("item_id", item_id);
				reqData.Add("exchange_item_idid", exchange_item_id);
				reqData.Add("quantity", quantity);
        			
		HttpRequestToServer(ACTION_PLAYER_ITEM_USE, reqData, RequestType.POST , words, lockButton);
	}

    /// <summary>
    /// Stores the parsed reply like the other handlers, though the model has no data fields.
    /// </summary>
    void OnPlayer_Item_Use(DataPack pack)
    {
		mPlayer_Item_Use = (APIClass.Player_Item_Use)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Item_Use));
	}
	
	public APIClass.Player_Item_Use GetPlayer_Item_Use()
    {
		return mPlayer_Item_Use;
	}


	/// <summary>
	/// Equips or unequips a soul weapon on unit_id in the given space; lng_using and space are sent
	/// as given.
	/// </summary>
	public void Player_Lng_Equipped(int unit_id,string lng_id,int lng_using,int space, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("unit_id", unit_id);
				// The id goes under the key "id", not "lng_id", and passes through LoadInt(0)
				// instead of being sent as the string the caller holds.
				reqData.Add("id", lng_id.LoadInt(0));
				reqData.Add("lng_using", lng_using);
				reqData.Add("space", space);
        			
		HttpRequestToServer(ACTION_PLAYER_LNG_EQUIPPED, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// The parameter is named space but travels under the key "number".
	/// </summary>
	public void Player_Lng_Expansion(int space, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("number", space);
        			
		HttpRequestToServer(ACTION_PLAYER_LNG_EXPANSION, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Levels up the soul weapon item_id, sending number and the lv as given.
	/// </summary>
	public void Player_Lng_Lv_Up(string item_id,int number,int lv, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("item_id", item_id);
				reqData.Add("number", number);
				reqData.Add("lv", lv);
        			
		HttpRequestToServer(ACTION_PLAYER_LNG_LV_UP, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// callback may be left out so the profile can be refreshed just to update the stored user data
	/// and timers.
	/// </summary>
	public void Player_Me(OnCallback callback = null, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Me, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_ME, null, RequestType.GET , words, lockButton);
	}

    /// <summary>
    /// Each reply restarts the AP and skill point timers from the fresh countdowns, so timers match
    /// the server after every Player_Me. user_data must be present: both lines dereference it.
    /// </summary>
    void OnPlayer_Me(DataPack pack)
    {
		mPlayer_Me = (APIClass.Player_Me)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Me));
		// CONST.APTIMEKEY and CONST.SPTIMEKEY keep the two timers apart, so scheduling one does
		// not touch the other.
		ElneRo.Utility.ScheduleTimer(CONST.APTIMEKEY , mPlayer_Me.user_data.ap_countdown);
		ElneRo.Utility.ScheduleTimer(CONST.SPTIMEKEY , mPlayer_Me.user_data.skill_point_countdown);
	}
	
	/// <summary>
	/// Returns the profile as last parsed; its countdown values date from that reply, not from now.
	/// </summary>
	public APIClass.Player_Me GetPlayer_Me()
    {
		return mPlayer_Me;
	}


	/// <summary>
	/// Sends the new name under the key new_nickname; the stored Player_Me reply keeps the old
	/// nickname until Player_Me runs again.
	/// </summary>
	public void Player_Modify_Nickname(string nickName, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("new_nickname", nickName);
        			
		HttpRequestToServer(ACTION_PLAYER_MODIFY_NICKNAME, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// Fetches all parties and the one in use with a GET; the reply is kept for GetPlayer_Party.
	/// </summary>
	public void Player_Party(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Party, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_PARTY, null, RequestType.GET , words, lockButton);
	}

    /// <summary>
    /// After storing the reply, logs each party key and its value; party_data must be present or
    /// the loop throws.
    /// </summary>
    void OnPlayer_Party(DataPack pack)
    {
		mPlayer_Party = (APIClass.Player_Party)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Party));
		
		foreach(string key in mPlayer_Party.party_data.Keys)
		{
			Debug.Log("Key : "+key);
			// The value is an int[], so string concatenation logs the array's type name, not its
			// unit ids.
			Debug.Log("Value : "+mPlayer_Party.party_data[key]);
		}
	}
	
	/// <summary>
	/// Returns the party map from the last reply.
	/// </summary>
	public APIClass.Player_Party GetPlayer_Party()
    {
		return mPlayer_Party;
	}


	/// <summary>
	/// Raises one practice type on unit_id; call Player_Practice_Query again to read the new level.
	/// </summary>
	public void Player_Practice_Lv_Up(int unit_id,int type, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(null, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("unit_id", unit_id);
				reqData.Add("type", type);
        			
		HttpRequestToServer(ACTION_PLAYER_PRACTICE_LV_UP, reqData, RequestType.POST , words, lockButton);
	}


	/// <summary>
	/// callback may be left out; the reply, unit id to practice type to level, is kept for
	/// GetPlayer_Practice_Query.
	/// </summary>
	public void Player_Practice_Query(OnCallback callback = null, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Practice_Query, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_PRACTICE_QUERY, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Practice_Query(DataPack pack)
    {
		// Replaces the stored practice map in full on each reply.
		mPlayer_Practice_Query = (APIClass.Player_Practice_Query)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Practice_Query));
	}
	
	public APIClass.Player_Practice_Query GetPlayer_Practice_Query()
    {
		return mPlayer_Practice_Query;
	}


	/// <summary>
	/// Asks how many AP purchases were made, with a GET; the count and VIP level are kept for
	/// GetPlayer_Query_Buy_Ap.
	/// </summary>
	public void Player_Query_Buy_Ap(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Query_Buy_Ap, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_QUERY_BUY_AP, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Query_Buy_Ap(DataPack pack)
    {
		mPlayer_Query_Buy_Ap = (APIClass.Player_Query_Buy_Ap)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Buy_Ap));
	}
	
	public APIClass.Player_Query_Buy_Ap GetPlayer_Query_Buy_Ap()
    {
		return mPlayer_Query_Buy_Ap;
	}


	/// <summary>
	/// Asks how many gold purchases were made, with a GET; the reply also carries first_buy_free.
	/// </summary>
	public void Player_Query_Buy_Gold(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Query_Buy_Gold, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_QUERY_BUY_GOLD, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Query_Buy_Gold(DataPack pack)
    {
		mPlayer_Query_Buy_Gold = (APIClass.Player_Query_Buy_Gold)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Buy_Gold));
	}
	
	public APIClass.Player_Query_Buy_Gold GetPlayer_Query_Buy_Gold()
    {
		return mPlayer_Query_Buy_Gold;
	}


	/// <summary>
	/// Queries fate data for one unit; unlike the other queries it uses POST because it carries
	/// unit_id.
	/// </summary>
	public void Player_Query_Fate(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Query_Fate, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("unit_id", unit_id);
        			
		HttpRequestToServer(ACTION_PLAYER_QUERY_FATE, reqData, RequestType.POST , words, lockButton);
	}

    void OnPlayer_Query_Fate(DataPack pack)
    {
		// Each reply replaces the last, so GetPlayer_Query_Fate only holds the unit most recently
		// queried.
		mPlayer_Query_Fate = (APIClass.Player_Query_Fate)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Fate));
	}
	
	public APIClass.Player_Query_Fate GetPlayer_Query_Fate()
    {
		return mPlayer_Query_Fate;
	}


	/// <summary>
	/// Fetches the quartz map with a GET; the reply is kept for GetPlayer_Query_Quartz.
	/// </summary>
	public void Player_Query_Quartz(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Query_Quartz, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_QUERY_QUARTZ, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Query_Quartz(DataPack pack)
    {
		mPlayer_Query_Quartz = (APIClass.Player_Query_Quartz)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Quartz));
	}
	
	public APIClass.Player_Query_Quartz GetPlayer_Query_Quartz()
    {
		return mPlayer_Query_Quartz;
	}


	/// <summary>
	/// callback may be left out; the reply maps each VIP level to whether its pack was bought.
	/// </summary>
	public void Player_Query_Vip_Pack(OnCallback callback = null, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Query_Vip_Pack, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_QUERY_VIP_PACK, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Query_Vip_Pack(DataPack pack)
    {
		mPlayer_Query_Vip_Pack = (APIClass.Player_Query_Vip_Pack)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Vip_Pack));
	}
	
	public APIClass.Player_Query_Vip_Pack GetPlayer_Query_Vip_Pack()
    {
		return mPlayer_Query_Vip_Pack;
	}


	/// <summary>
	/// Requests one page of a ranking list, with ranking_type, page and page_size sent as given.
	/// </summary>
	public void Player_Ranking_List(int ranking_type,int page,int page_size, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Ranking_List, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("ranking_type", ranking_type);
				reqData.Add("page", page);
				reqData.Add("page_size", page_size);
        			
		HttpRequestToServer(ACTION_PLAYER_RANKING_LIST, reqData, RequestType.POST , words, lockButton);
	}

    void OnPlayer_Ranking_List(DataPack pack)
    {
		mPlayer_Ranking_List = (APIClass.Player_Ranking_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_List));
	}
	
	public APIClass.Player_Ranking_List GetPlayer_Ranking_List()
    {
		return mPlayer_Ranking_List;
	}


	/// <summary>
	/// Buys an arena challenge with a GET; the remaining and bought counts are kept for
	/// GetPlayer_Ranking_Realtime_Challengebuy.
	/// </summary>
	public void Player_Ranking_Realtime_Challengebuy(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Ranking_Realtime_Challengebuy, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGEBUY, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Ranking_Realtime_Challengebuy(DataPack pack)
    {
		mPlayer_Ranking_Realtime_Challengebuy = (APIClass.Player_Ranking_Realtime_Challengebuy)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengebuy));
	}
	
	public APIClass.Player_Ranking_Realtime_Challengebuy GetPlayer_Ranking_Realtime_Challengebuy()
    {
		return mPlayer_Ranking_Realtime_Challengebuy;
	}


	/// <summary>
	/// Reports an arena battle as a bool; the reply with the new arena_rank and rewards is kept for
	/// GetPlayer_Ranking_Realtime_Challengeresult.
	/// </summary>
	public void Player_Ranking_Realtime_Challengeresult(bool battle_results, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Ranking_Realtime_Challengeresult, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("battle_results", battle_results);
        			
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGERESULT, reqData, RequestType.POST , words, lockButton);
	}

    void OnPlayer_Ranking_Realtime_Challengeresult(DataPack pack)
    {
		mPlayer_Ranking_Realtime_Challengeresult = (APIClass.Player_Ranking_Realtime_Challengeresult)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengeresult));
	}
	
	public APIClass.Player_Ranking_Realtime_Challengeresult GetPlayer_Ranking_Realtime_Challengeresult()
    {
		return mPlayer_Ranking_Realtime_Challengeresult;
	}


	/// <summary>
	/// Picks target_player_uid as the arena opponent; the parsed reply is stored like the other
	/// handled calls.
	/// </summary>
	public void Player_Ranking_Realtime_Challengetarget(string target_player_uid, OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Ranking_Realtime_Challengetarget, callback, userData);
		
		Dictionary<string, object> reqData = new Dictionary<string, object>();
				reqData.Add("target_player_uid", target_player_uid);
        			
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGETARGET, reqData, RequestType.POST , words, lockButton);
	}

    void OnPlayer_Ranking_Realtime_Challengetarget(DataPack pack)
    {
		mPlayer_Ranking_Realtime_Challengetarget = (APIClass.Player_Ranking_Realtime_Challengetarget)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengetarget));
	}
	
	public APIClass.Player_Ranking_Realtime_Challengetarget GetPlayer_Ranking_Realtime_Challengetarget()
    {
		return mPlayer_Ranking_Realtime_Challengetarget;
	}


	/// <summary>
	/// Fetches the dojo list with a GET; each entry carries uid, nickname, team power, rank, leader
	/// unit and battle result.
	/// </summary>
	public void Player_Ranking_Realtime_Dojo(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Ranking_Realtime_Dojo, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_DOJO, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Ranking_Realtime_Dojo(DataPack pack)
    {
		// Replaces the stored dojo list in full on each reply.
		mPlayer_Ranking_Realtime_Dojo = (APIClass.Player_Ranking_Realtime_Dojo)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Dojo));
	}
	
	public APIClass.Player_Ranking_Realtime_Dojo GetPlayer_Ranking_Realtime_Dojo()
    {
		return mPlayer_Ranking_Realtime_Dojo;
	}


	/// <summary>
	/// Fetches the realtime ranking list with a GET and no parameters.
	/// </summary>
	public void Player_Ranking_Realtime_List(OnCallback callback, bool lockButton = true, object userData = null)
	{		
		ListenPack words = createListenPack(OnPlayer_Ranking_Realtime_List, callback, userData);
        			
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_LIST, null, RequestType.GET , words, lockButton);
	}

    void OnPlayer_Ranking_Realtime_List(DataPack pack)
    {
		mPlayer_Ranking_Realtime_List = (APIClass.Player_Ranking_Realtime_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_List));
	}
	
	public APIClass.Player_Ranking_Realtime_List GetPlayer_Ranking_Realtime_List()
    {
		// Returns the realtime ranking reply stored by the last OnPlayer_Ranking_Realtime_List.
		return mPlayer_Ranking_Realtime_List;
	}
}
