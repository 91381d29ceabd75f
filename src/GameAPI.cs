/*
 * Wraps a set of game server actions as typed request and response pairs on the GameAPI singleton.
 * Each public request method calls createListenPack to pair a private On handler with the caller's
 * callback and userData. It may also fill a fresh string-to-object dictionary of form fields, then
 * hands everything to HttpRequestToServer with an action constant, a request type and the
 * lockButton flag. Each handler parses the reply's apiText into its APIClass type with
 * ApiGenerator.Instance.JSONPopulate and stores it in a matching m field, which the paired Get
 * method returns. Each reply replaces the previous one, and the two explore requests register no
 * handler, so their replies are not stored here.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI>{

	//每日副本-碧海
	private void OnDungeon_List(DataPack pack){
		// Replaces mDungeon_List with the object parsed from pack.apiText; the explicit cast
		// throws InvalidCastException if JSONPopulate returns an object of another type, while a
		// null result is stored as null.
		mDungeon_List = (APIClass.Dungeon_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Dungeon_List));
	}
	/// <summary>
	/// Performs no request and only returns the last list OnDungeon_List stored, so the value can
	/// be stale or unset until a response has been handled.
	/// </summary>
	public APIClass.Dungeon_List GetDungeon_List(){
		return mDungeon_List;
	}

	//副本掃蕩
	public void Dungeon_Sweep(int type,int difficult,OnCallback callback,bool lockButton = true,object userData = null){
		// Registers OnDungeon_Sweep as the response handler, so a sweep reply is parsed into
		// mDungeon_Sweep, while callback and userData travel in the same pack for the caller.
		ListenPack pack = createListenPack(OnDungeon_Sweep , callback,userData);
		// A new dictionary per call keeps the form fields of separate requests apart;
		// Dictionary.Add throws on a repeated key, so each field name may be added only once.
		var iData = new Dictionary<string,object>();
		// Both int arguments are boxed into the object-valued dictionary; for example type 2 and
		// difficult 1 produce the fields type=2 and difficult=1.
		iData.Add("type",type);
		iData.Add("difficult",difficult);
		// POST carries the two fields; lockButton defaults to true and is forwarded unchanged, as
		// in every request method here.
		HttpRequestToServer(ACTION_DUNGEON_SWEEP, iData, RequestType.POST, pack, lockButton);
	}
	private void OnDungeon_Sweep(DataPack pack){
		// Each sweep reply overwrites the previous one, so after two sweeps GetDungeon_Sweep
		// reflects only the second.
		mDungeon_Sweep = (APIClass.Dungeon_Sweep)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Dungeon_Sweep));
	}
	/// <summary>
	/// Returns the cached sweep result rather than issuing a new request.
	/// </summary>
	public APIClass.Dungeon_Sweep GetDungeon_Sweep(){
		return mDungeon_Sweep;
	}

	//編輯器
	public void Editor_Data(OnCallback callback,bool lockButton = true,object userData = null){
		// Editor data takes no arguments, so the pack holds only the handler, callback and
		// userData.
		ListenPack pack = createListenPack(OnEditor_Data , callback,userData);
		// Parameterless actions use GET with null in place of the form dictionary that every POST
		// here supplies.
		HttpRequestToServer(ACTION_EDITOR_DATA , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEditor_Data(DataPack pack){
		// The reply is parsed as APIClass.Master_Data, not a type named after the editor action,
		// so readers of GetEditor_Data receive a Master_Data object.
		mEditor_Data = (APIClass.Master_Data)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Master_Data));
	}
	public APIClass.Master_Data GetEditor_Data(){
		return mEditor_Data;
	}

	//活動
	public void Event_Check_Activity_Event(OnCallback callback,bool lockButton = true,object userData = null){
		// Same parameterless pattern as Editor_Data, with OnEvent_Check_Activity_Event as handler.
		ListenPack pack = createListenPack(OnEvent_Check_Activity_Event , callback,userData);
		// GET without a body; the reply is cached in mEvent_Check_Activity_Event.
		HttpRequestToServer(ACTION_EVENT_CHECK_ACTIVITY_EVENT , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEvent_Check_Activity_Event(DataPack pack){
		mEvent_Check_Activity_Event = (APIClass.Event_Check_Activity_Event)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Check_Activity_Event));
	}
	public APIClass.Event_Check_Activity_Event GetEvent_Check_Activity_Event(){
		return mEvent_Check_Activity_Event;
	}

	//簽到領取
	public void Event_Dau_Reclaim(string activity_id,string day,OnCallback callback,bool lockButton = true,object userData = null){
		// Reclaim builds the same activity_id and day fields as Event_Dau_Sign_In, but registers
		// its own handler so its reply is cached separately.
		ListenPack pack = createListenPack(OnEvent_Dau_Reclaim , callback,userData);
		var iData = new Dictionary<string,object>();
		// Both fields are passed as strings exactly as given; no conversion or validation happens
		// before sending.
		iData.Add("activity_id",activity_id);
		iData.Add("day",day);
		// Only the action constant ACTION_EVENT_DAU_RECLAIM and the handler distinguish this
		// request from the sign-in request.
		HttpRequestToServer(ACTION_EVENT_DAU_RECLAIM, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Dau_Reclaim(DataPack pack){
		mEvent_Dau_Reclaim = (APIClass.Event_Dau_Reclaim)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Dau_Reclaim));
	}
	public APIClass.Event_Dau_Reclaim GetEvent_Dau_Reclaim(){
		return mEvent_Dau_Reclaim;
	}

	//簽到
	public void Event_Dau_Sign_In(string activity_id,string day,OnCallback callback,bool lockButton = true,object userData = null){
		// OnEvent_Dau_Sign_In stores the sign-in reply, leaving the reclaim result in
		// mEvent_Dau_Reclaim untouched.
		ListenPack pack = createListenPack(OnEvent_Dau_Sign_In , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("day",day);
		// For example activity_id "a1" and day "3" are posted as activity_id=a1 and day=3.
		HttpRequestToServer(ACTION_EVENT_DAU_SIGN_IN, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Dau_Sign_In(DataPack pack){
		mEvent_Dau_Sign_In = (APIClass.Event_Dau_Sign_In)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Dau_Sign_In));
	}
	public APIClass.Event_Dau_Sign_In GetEvent_Dau_Sign_In(){
		return mEvent_Dau_Sign_In;
	}

	//領取兌換商店物品
	public void Event_Exchange_Receive(string activity_id,string store_id,int exchange_count,OnCallback callback,bool lockButton = true,object userData = null){
		// The exchange reply lands in mEvent_Exchange_Receive through OnEvent_Exchange_Receive.
		ListenPack pack = createListenPack(OnEvent_Exchange_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("store_id",store_id);
		// exchange_count is the one int field among two strings; with activity_id "a1", store_id
		// "s2" and 3 the body holds activity_id=a1, store_id=s2, exchange_count=3.
		iData.Add("exchange_count",exchange_count);
		// POST to the exchange receive action with the three fields built above.
		HttpRequestToServer(ACTION_EVENT_EXCHANGE_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Exchange_Receive(DataPack pack){
		mEvent_Exchange_Receive = (APIClass.Event_Exchange_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Exchange_Receive));
	}
	public APIClass.Event_Exchange_Receive GetEvent_Exchange_Receive(){
		return mEvent_Exchange_Receive;
	}

	//取得第一名次獎勵列表
	public void Event_First_Reward_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		// Requests needing only activity_id build a one-entry dictionary, as this one does.
		ListenPack pack = createListenPack(OnEvent_First_Reward_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Although this action only reads data, it is sent as POST because it has a form field.
		HttpRequestToServer(ACTION_EVENT_FIRST_REWARD_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_First_Reward_List(DataPack pack){
		mEvent_First_Reward_List = (APIClass.Event_First_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_First_Reward_List));
	}
	public APIClass.Event_First_Reward_List GetEvent_First_Reward_List(){
		return mEvent_First_Reward_List;
	}

	//第一名次
	public void Event_First_Transaction(OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_First_Transaction , callback,userData);
		// No arguments, so GET with a null body like the other parameterless actions.
		HttpRequestToServer(ACTION_EVENT_FIRST_TRANSACTION , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEvent_First_Transaction(DataPack pack){
		mEvent_First_Transaction = (APIClass.Event_First_Transaction)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_First_Transaction));
	}
	public APIClass.Event_First_Transaction GetEvent_First_Transaction(){
		return mEvent_First_Transaction;
	}

	//第一名次領取
	public void Event_First_Transaction_Receive(string activity_id,string aid,OnCallback callback,bool lockButton = true,object userData = null){
		// The aid field accompanies activity_id in every receive action here that claims a listed
		// reward.
		ListenPack pack = createListenPack(OnEvent_First_Transaction_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("aid",aid);
		// The reply is cached in mEvent_First_Transaction_Receive.
		HttpRequestToServer(ACTION_EVENT_FIRST_TRANSACTION_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_First_Transaction_Receive(DataPack pack){
		mEvent_First_Transaction_Receive = (APIClass.Event_First_Transaction_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_First_Transaction_Receive));
	}
	public APIClass.Event_First_Transaction_Receive GetEvent_First_Transaction_Receive(){
		return mEvent_First_Transaction_Receive;
	}
	
	//取得活動列表
	public void Event_Get_Activity_List(OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Activity_List , callback,userData);
		// GET for the activity list; the reply is cached in mEvent_Get_Activity_List.
		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_LIST , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEvent_Get_Activity_List(DataPack pack){
		mEvent_Get_Activity_List = (APIClass.Event_Get_Activity_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Activity_List));
	}
	public APIClass.Event_Get_Activity_List GetEvent_Get_Activity_List(){
		return mEvent_Get_Activity_List;
	}

	//取得消費獎勵
	public void Event_Get_Cost_Reward_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Cost_Reward_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// POST with activity_id only; the parsed reply becomes GetEvent_Get_Cost_Reward_List's
		// value.
		HttpRequestToServer(ACTION_EVENT_GET_COST_REWARD_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Cost_Reward_List(DataPack pack){
		mEvent_Get_Cost_Reward_List = (APIClass.Event_Get_Cost_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Cost_Reward_List));
	}
	public APIClass.Event_Get_Cost_Reward_List GetEvent_Get_Cost_Reward_List(){
		return mEvent_Get_Cost_Reward_List;
	}

	//取得簽到的獎勵
	public void Event_Get_Dau_Reward_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Dau_Reward_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Same single-field POST shape, cached in mEvent_Get_Dau_Reward_List.
		HttpRequestToServer(ACTION_EVENT_GET_DAU_REWARD_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Dau_Reward_List(DataPack pack){
		mEvent_Get_Dau_Reward_List = (APIClass.Event_Get_Dau_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Dau_Reward_List));
	}
	public APIClass.Event_Get_Dau_Reward_List GetEvent_Get_Dau_Reward_List(){
		return mEvent_Get_Dau_Reward_List;
	}

	//取得兌換商店物品
	public void Event_Get_Exchange_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Exchange_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// The exchange list is fetched per activity, so activity_id is the only field sent.
		HttpRequestToServer(ACTION_EVENT_GET_EXCHANGE_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Exchange_List(DataPack pack){
		mEvent_Get_Exchange_List = (APIClass.Event_Get_Exchange_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Exchange_List));
	}
	public APIClass.Event_Get_Exchange_List GetEvent_Get_Exchange_List(){
		return mEvent_Get_Exchange_List;
	}

	//取得總消費獎勵
	public void Event_Get_Grand_Total_Comsume_Reward_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		// The Comsume and Cost grand-total list requests send the same activity_id field but use
		// different action constants and handlers, so each Get returns only its own action's
		// reply.
		ListenPack pack = createListenPack(OnEvent_Get_Grand_Total_Comsume_Reward_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Posts to ACTION_EVENT_GET_GRAND_TOTAL_COMSUME_REWARD_LIST.
		HttpRequestToServer(ACTION_EVENT_GET_GRAND_TOTAL_COMSUME_REWARD_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Grand_Total_Comsume_Reward_List(DataPack pack){
		mEvent_Get_Grand_Total_Comsume_Reward_List = (APIClass.Event_Get_Grand_Total_Comsume_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Grand_Total_Comsume_Reward_List));
	}
	public APIClass.Event_Get_Grand_Total_Comsume_Reward_List GetEvent_Get_Grand_Total_Comsume_Reward_List(){
		return mEvent_Get_Grand_Total_Comsume_Reward_List;
	}

	//取得總消費獎勵
	public void Event_Get_Grand_Total_Cost_Reward_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Grand_Total_Cost_Reward_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Posts to ACTION_EVENT_GET_GRAND_TOTAL_COST_REWARD_LIST; its result is kept apart from
		// the Comsume variant's.
		HttpRequestToServer(ACTION_EVENT_GET_GRAND_TOTAL_COST_REWARD_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Grand_Total_Cost_Reward_List(DataPack pack){
		mEvent_Get_Grand_Total_Cost_Reward_List = (APIClass.Event_Get_Grand_Total_Cost_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Grand_Total_Cost_Reward_List));
	}
	public APIClass.Event_Get_Grand_Total_Cost_Reward_List GetEvent_Get_Grand_Total_Cost_Reward_List(){
		return mEvent_Get_Grand_Total_Cost_Reward_List;
	}

	//取得IAP
	public void Event_Get_Iap_List(OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Iap_List , callback,userData);
		// Parameterless GET for the IAP list; the reply is cached in mEvent_Get_Iap_List.
		HttpRequestToServer(ACTION_EVENT_GET_IAP_LIST , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEvent_Get_Iap_List(DataPack pack){
		mEvent_Get_Iap_List = (APIClass.Event_Get_Iap_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Iap_List));
	}
	public APIClass.Event_Get_Iap_List GetEvent_Get_Iap_List(){
		return mEvent_Get_Iap_List;
	}

	//取得特賣商店物品
	public void Event_Get_Shop_Sale_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Shop_Sale_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// POST with activity_id; the sale list is cached in mEvent_Get_Shop_Sale_List.
		HttpRequestToServer(ACTION_EVENT_GET_SHOP_SALE_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Shop_Sale_List(DataPack pack){
		mEvent_Get_Shop_Sale_List = (APIClass.Event_Get_Shop_Sale_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Shop_Sale_List));
	}
	public APIClass.Event_Get_Shop_Sale_List GetEvent_Get_Shop_Sale_List(){
		return mEvent_Get_Shop_Sale_List;
	}

	//取得簽到表
	public void Event_Get_Sign_In_Form(OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Sign_In_Form , callback,userData);
		// GET without parameters for the sign-in form.
		HttpRequestToServer(ACTION_EVENT_GET_SIGN_IN_FORM , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEvent_Get_Sign_In_Form(DataPack pack){
		mEvent_Get_Sign_In_Form = (APIClass.Event_Get_Sign_In_Form)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Sign_In_Form));
	}
	public APIClass.Event_Get_Sign_In_Form GetEvent_Get_Sign_In_Form(){
		return mEvent_Get_Sign_In_Form;
	}

	//取得簽到的獎勵
	public void Event_Get_Sign_In_Reward(OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Sign_In_Reward , callback,userData);
		// GET without parameters, unlike Event_Get_Dau_Reward_List, which posts an activity_id.
		HttpRequestToServer(ACTION_EVENT_GET_SIGN_IN_REWARD , null ,RequestType.GET, pack, lockButton);
	}
	private void OnEvent_Get_Sign_In_Reward(DataPack pack){
		mEvent_Get_Sign_In_Reward = (APIClass.Event_Get_Sign_In_Reward)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Sign_In_Reward));
	}
	public APIClass.Event_Get_Sign_In_Reward GetEvent_Get_Sign_In_Reward(){
		return mEvent_Get_Sign_In_Reward;
	}

	//取得轉盤資訊
	public void Event_Get_Turntable_Data(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Turntable_Data , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Turntable data is requested per activity with a single activity_id field.
		HttpRequestToServer(ACTION_EVENT_GET_TURNTABLE_DATA, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Turntable_Data(DataPack pack){
		mEvent_Get_Turntable_Data = (APIClass.Event_Get_Turntable_Data)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Turntable_Data));
	}
	public APIClass.Event_Get_Turntable_Data GetEvent_Get_Turntable_Data(){
		return mEvent_Get_Turntable_Data;
	}

	//取得轉盤商店資訊
	public void Event_Get_Turntable_List(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Get_Turntable_List , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Turntable list uses the same field but a separate action and cache field from the
		// turntable data request.
		HttpRequestToServer(ACTION_EVENT_GET_TURNTABLE_LIST, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Get_Turntable_List(DataPack pack){
		mEvent_Get_Turntable_List = (APIClass.Event_Get_Turntable_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Turntable_List));
	}
	public APIClass.Event_Get_Turntable_List GetEvent_Get_Turntable_List(){
		return mEvent_Get_Turntable_List;
	}

	//領取總消費
	public void Event_Grand_Total_Comsume_Receive(string activity_id,string aid,OnCallback callback,bool lockButton = true,object userData = null){
		// Like the Cost receive below, this posts activity_id and aid, with its own action
		// constant and handler.
		ListenPack pack = createListenPack(OnEvent_Grand_Total_Comsume_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("aid",aid);
		HttpRequestToServer(ACTION_EVENT_GRAND_TOTAL_COMSUME_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Grand_Total_Comsume_Receive(DataPack pack){
		// Stores into mEvent_Grand_Total_Comsume_Receive; the Cost receive never writes this
		// field.
		mEvent_Grand_Total_Comsume_Receive = (APIClass.Event_Grand_Total_Comsume_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Grand_Total_Comsume_Receive));
	}
	public APIClass.Event_Grand_Total_Comsume_Receive GetEvent_Grand_Total_Comsume_Receive(){
		return mEvent_Grand_Total_Comsume_Receive;
	}

	//領取總消費
	public void Event_Grand_Total_Cost_Receive(string activity_id,string aid,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Grand_Total_Cost_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("aid",aid);
		// Posts to ACTION_EVENT_GRAND_TOTAL_COST_RECEIVE; the reply is cached in
		// mEvent_Grand_Total_Cost_Receive.
		HttpRequestToServer(ACTION_EVENT_GRAND_TOTAL_COST_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Grand_Total_Cost_Receive(DataPack pack){
		mEvent_Grand_Total_Cost_Receive = (APIClass.Event_Grand_Total_Cost_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Grand_Total_Cost_Receive));
	}
	public APIClass.Event_Grand_Total_Cost_Receive GetEvent_Grand_Total_Cost_Receive(){
		return mEvent_Grand_Total_Cost_Receive;
	}

	//取得獎勵列表
	public void Event_List_Of_Awards(string activity_id,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_List_Of_Awards , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// Award list for one activity, sent as a single-field POST.
		HttpRequestToServer(ACTION_EVENT_LIST_OF_AWARDS, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_List_Of_Awards(DataPack pack){
		mEvent_List_Of_Awards = (APIClass.Event_List_Of_Awards)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_List_Of_Awards));
	}
	public APIClass.Event_List_Of_Awards GetEvent_List_Of_Awards(){
		return mEvent_List_Of_Awards;
	}

	//領取特賣商店物品
	public void Event_Shop_Sale_Receive(string activity_id,string store_id,int buy_count,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Shop_Sale_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("store_id",store_id);
		// buy_count is an int; activity_id "a1", store_id "s2" and 5 yield activity_id=a1,
		// store_id=s2, buy_count=5.
		iData.Add("buy_count",buy_count);
		HttpRequestToServer(ACTION_EVENT_SHOP_SALE_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Shop_Sale_Receive(DataPack pack){
		mEvent_Shop_Sale_Receive = (APIClass.Event_Shop_Sale_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Shop_Sale_Receive));
	}
	public APIClass.Event_Shop_Sale_Receive GetEvent_Shop_Sale_Receive(){
		return mEvent_Shop_Sale_Receive;
	}

	//領取單次消費
	public void Event_Single_Cost_Receive(string activity_id,string aid,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Single_Cost_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("aid",aid);
		// Posts activity_id and aid for a single-purchase reward claim.
		HttpRequestToServer(ACTION_EVENT_SINGLE_COST_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Single_Cost_Receive(DataPack pack){
		mEvent_Single_Cost_Receive = (APIClass.Event_Single_Cost_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Single_Cost_Receive));
	}
	public APIClass.Event_Single_Cost_Receive GetEvent_Single_Cost_Receive(){
		return mEvent_Single_Cost_Receive;
	}

	//轉盤列表領取
	public void Event_Turntable_List_Receive(string activity_id,string aid,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Turntable_List_Receive , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		iData.Add("aid",aid);
		// Same two-field shape for claiming a turntable list entry.
		HttpRequestToServer(ACTION_EVENT_TURNTABLE_LIST_RECEIVE, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Turntable_List_Receive(DataPack pack){
		mEvent_Turntable_List_Receive = (APIClass.Event_Turntable_List_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Turntable_List_Receive));
	}
	public APIClass.Event_Turntable_List_Receive GetEvent_Turntable_List_Receive(){
		return mEvent_Turntable_List_Receive;
	}

	//轉盤抽獎
	public void Event_Turntable_Lottery(string activity_id,int buy_count,OnCallback callback,bool lockButton = true,object userData = null){
		ListenPack pack = createListenPack(OnEvent_Turntable_Lottery , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("activity_id",activity_id);
		// buy_count is sent as an int next to activity_id, for example activity_id=a1 and
		// buy_count=10.
		iData.Add("buy_count",buy_count);
		HttpRequestToServer(ACTION_EVENT_TURNTABLE_LOTTERY, iData, RequestType.POST, pack, lockButton);
	}
	private void OnEvent_Turntable_Lottery(DataPack pack){
		// Each lottery reply replaces the last, so read GetEvent_Turntable_Lottery before issuing
		// another draw.
		mEvent_Turntable_Lottery = (APIClass.Event_Turntable_Lottery)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Turntable_Lottery));
	}
	public APIClass.Event_Turntable_Lottery GetEvent_Turntable_Lottery(){
		return mEvent_Turntable_Lottery;
	}

	//座標點探索完成(晶鑽)
	public void Explore_Explore_Finish_Quartz(string map_id,OnCallback callback,bool lockButton = true,object userData = null){
		// A null handler means no reply is parsed or cached here and no getter exists; the caller
		// sees the outcome only through callback.
		ListenPack pack = createListenPack(null , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("map_id",map_id);
		// POST with map_id as the single field.
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_FINISH_QUARTZ, iData, RequestType.POST, pack, lockButton);
	}

	//座標點探索解鎖
	public void Explore_Explore_Id_Unlock(string map_id,OnCallback callback,bool lockButton = true,object userData = null){
		// Also registers no handler, so the unlock reply reaches the caller only through callback
		// and userData.
		ListenPack pack = createListenPack(null , callback,userData);
		var iData = new Dictionary<string,object>();
		iData.Add("map_id",map_id);
		// Posts map_id to the unlock action, with lockButton forwarded like every other request
		// here.
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_ID_UNLOCK, iData, RequestType.POST, pack, lockButton);
	}
}
