/*
 * Wraps server endpoints for corps actions, system settings, banners, marquee, rewards, error
 * reports, test grants and translation data as thin request builders on the GameAPI singleton.
 * Each public request method builds a ListenPack from an optional private handler, the caller's
 * callback and userData, packs named values into a dictionary (or passes null for GET calls), and
 * hands everything to HttpRequestToServer with an action constant, a request type and the
 * lockButton flag. Where a handler is registered, it deserializes pack.apiText with
 * ApiGenerator.JSONPopulate into a typed APIClass object kept in a field, and a matching Get
 * method returns that field as last written. Trans_Data also persists the raw response text in
 * ObscuredPrefs so LoadTrans_Data can rebuild the object later without a request.
 */
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI> {

	/// <summary>
	/// Sends name and image together as a POST body; since no handler is registered, nothing is
	/// stored on this object and the outcome reaches only the callback.
	/// </summary>
	public void System_Corps_Create_Check(string name, string image, OnCallback callback, bool lockButton = true, object userData = null) {
		// Passing null as the handler means no response field is populated for this endpoint; the
		// same pattern holds for every request that passes null here.
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("name", name);
		lParams.Add("image", image);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_CREATE_CHECK, lParams, RequestType.POST, lListenPack, lockButton);
	}

	public void System_Corps_Edit(string name, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("name", name);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT, lParams, RequestType.POST, lListenPack, lockButton);
	}

	public void System_Corps_Edit_Icon(string image, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("image", image);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT_ICON, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// Only one member's position is sent per call, even though the server receives a map.
	/// </summary>
	public void System_Corps_Edit_Position(string id, int position, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		// The single pair is wrapped in a one-entry dictionary under position_list; for example id
		// "42" with position 3 sends position_list as {"42": 3}.
		Dictionary<string, int> position_list		= new Dictionary<string, int>();
		position_list.Add(id, position);
		lParams.Add("position_list", position_list);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT_POSITION, lParams, RequestType.POST, lListenPack, lockButton);
	}

	public void System_Corps_Exit(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		// GET requests pass null instead of a parameter dictionary because the endpoint takes no
		// arguments.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EXIT, null, RequestType.GET, lListenPack, lockButton);
	}

	public void System_Corps_Get_Message(OnCallback callback, bool lockButton = true, object userData = null) {
		// Registering OnSystem_Corps_Get_Message makes the response text land in
		// mSystem_Corps_Get_Message, readable through GetSystem_Corps_Get_Message.
		ListenPack lListenPack		= createListenPack(OnSystem_Corps_Get_Message, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_GET_MESSAGE, null, RequestType.GET, lListenPack, lockButton);
	}
	/// <summary>
	/// Each handled response replaces the previous object entirely; the cast relies on JSONPopulate
	/// returning an instance of the requested type.
	/// </summary>
	private void OnSystem_Corps_Get_Message(DataPack pack) {
		mSystem_Corps_Get_Message = (APIClass.System_Corps_Get_Message) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Get_Message));
	}
	/// <summary>
	/// Returns the object from the most recently handled response; it does not start a request, so
	/// callers should read it from or after the callback of System_Corps_Get_Message.
	/// </summary>
	public APIClass.System_Corps_Get_Message GetSystem_Corps_Get_Message() {
		return mSystem_Corps_Get_Message;
	}

	public void System_Corps_Info_Setting(string corps_info, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("corps_info", corps_info);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_INFO_SETTING, lParams, RequestType.POST, lListenPack, lockButton);
	}

	public void System_Corps_Join_Quickly(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_JOIN_QUICKLY, null, RequestType.GET, lListenPack, lockButton);
	}

	/// <summary>
	/// The member id is an int here, unlike the string id used by System_Corps_Edit_Position.
	/// </summary>
	public void System_Corps_Kick_Member(int id, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		// The int is boxed into the object-valued dictionary; how it is encoded on the wire is
		// decided by HttpRequestToServer.
		lParams.Add("id", id);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_KICK_MEMBER, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// Both query_type and corps_name are always added, so callers must supply a value for each
	/// even when a query type does not use the name.
	/// </summary>
	public void System_Corps_Query(string query_type, string corps_name, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnSystem_Corps_Query, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("query_type", query_type);
		lParams.Add("corps_name", corps_name);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_QUERY, lParams, RequestType.POST, lListenPack, lockButton);
	}
	private void OnSystem_Corps_Query(DataPack pack) {
		mSystem_Corps_Query = (APIClass.System_Corps_Query) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Query));
	}
	public APIClass.System_Corps_Query GetSystem_Corps_Query() {
		return mSystem_Corps_Query;
	}

	/// <summary>
	/// No arguments are sent, so the server decides whose member list is returned.
	/// </summary>
	public void System_Corps_Query_Member(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnSystem_Corps_Query_Member, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_QUERY_MEMBER, null, RequestType.GET, lListenPack, lockButton);
	}
	private void OnSystem_Corps_Query_Member(DataPack pack) {
		mSystem_Corps_Query_Member = (APIClass.System_Corps_Query_Member) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Query_Member));
	}
	public APIClass.System_Corps_Query_Member GetSystem_Corps_Query_Member() {
		return mSystem_Corps_Query_Member;
	}

	public void System_Corps_Send_Message(string message, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("message", message);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_SEND_MESSAGE, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// corps_type and level_limit are sent as ints together, so changing one setting still requires
	/// passing the other.
	/// </summary>
	public void System_Corps_Setting(int corps_type, int level_limit, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("corps_type", corps_type);
		lParams.Add("level_limit", level_limit);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_SETTING, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// Unlike the other methods, callback defaults to null so an error can be reported without
	/// handling the reply, but lockButton still defaults to true.
	/// </summary>
	public void System_Error_Report(string condition, string stack_trace, OnCallback callback = null, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("condition", condition);
		lParams.Add("stack_trace", stack_trace);
		HttpRequestToServer(ACTION_SYSTEM_ERROR_REPORT, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// The banner type and language come from the caller; the parsed result is kept in
	/// mSystem_Get_Banner.
	/// </summary>
	public void System_Get_Banner(int type, string language, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnSystem_Get_Banner, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("type", type);
		lParams.Add("language", language);
		HttpRequestToServer(ACTION_SYSTEM_GET_BANNER, lParams, RequestType.POST, lListenPack, lockButton);
	}
	private void OnSystem_Get_Banner(DataPack pack) {
		mSystem_Get_Banner = (APIClass.System_Get_Banner) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Get_Banner));
	}
	public APIClass.System_Get_Banner GetSystem_Get_Banner() {
		return mSystem_Get_Banner;
	}

	public void System_Get_Marquee(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnSystem_Get_Marquee, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_GET_MARQUEE, null, RequestType.GET, lListenPack, lockButton);
	}
	private void OnSystem_Get_Marquee(DataPack pack) {
		mSystem_Get_Marquee = (APIClass.System_Get_Marquee) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Get_Marquee));
	}
	public APIClass.System_Get_Marquee GetSystem_Get_Marquee() {
		return mSystem_Get_Marquee;
	}

	public void System_Get_Setting(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnSystem_Get_Setting, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_GET_SETTING, null, RequestType.GET, lListenPack, lockButton);
	}
	private void OnSystem_Get_Setting(DataPack pack) {
		mSystem_Get_Setting = (APIClass.System_Get_Setting) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Get_Setting));
	}
	public APIClass.System_Get_Setting GetSystem_Get_Setting() {
		return mSystem_Get_Setting;
	}

	/// <summary>
	/// The reward response is parsed and stored, so GetSystem_Receive_Systemreward reflects the
	/// last claimed reward after the reply is handled.
	/// </summary>
	public void System_Receive_Systemreward(string reward_id, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnSystem_Receive_Systemreward, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("reward_id", reward_id);
		HttpRequestToServer(ACTION_SYSTEM_RECEIVE_SYSTEMREWARD, lParams, RequestType.POST, lListenPack, lockButton);
	}
	private void OnSystem_Receive_Systemreward(DataPack pack) {
		mSystem_Receive_Systemreward = (APIClass.System_Receive_Systemreward) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Receive_Systemreward));
	}
	public APIClass.System_Receive_Systemreward GetSystem_Receive_Systemreward() {
		return mSystem_Receive_Systemreward;
	}

	/// <summary>
	/// Takes no setting arguments; it reads the current language and notification flag from
	/// GameManager at call time, so those values must be updated there first.
	/// </summary>
	public void System_Set_Setting(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("language", GameManager.Instance.Language);
		// The bool flag is sent as an int: true becomes 1 and false becomes 0.
		lParams.Add("push_notification_on", GameManager.Instance.IsNotificationOn ? 1 : 0);
		HttpRequestToServer(ACTION_SYSTEM_SET_SETTING, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// The caller's dictionary is sent as point_list; Test_Item sends the same shape under
	/// item_list.
	/// </summary>
	public void Test_Add_Point(Dictionary<string, int> itemDic, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("point_list", itemDic);
		HttpRequestToServer(ACTION_TEST_ADD_POINT, lParams, RequestType.POST, lListenPack, lockButton);
	}

	public void Test_Item(Dictionary<string, int> itemDic, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("item_list", itemDic);
		HttpRequestToServer(ACTION_TEST_ITEM, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// A single int point value is sent with no client-side range check.
	/// </summary>
	public void Test_Quartz_Add(int point, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("point", point);
		HttpRequestToServer(ACTION_TEST_QUARTZ_ADD, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// The array is placed in the parameters as is; an empty array is still sent.
	/// </summary>
	public void Test_Unit_Equip_Reset(int[] unit_id_list, OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(null, callback, userData);
		Dictionary<string, object>	lParams	= new Dictionary<string, object>();
		lParams.Add("unit_id_list", unit_id_list);
		HttpRequestToServer(ACTION_TEST_UNIT_EQUIP_RESET, lParams, RequestType.POST, lListenPack, lockButton);
	}

	/// <summary>
	/// The response is handled by OnTrans_Data, which both caches the raw text and fills
	/// mTrans_Data.
	/// </summary>
	public void Trans_Data(OnCallback callback, bool lockButton = true, object userData = null) {
		ListenPack lListenPack		= createListenPack(OnTrans_Data, callback, userData);
		HttpRequestToServer(ACTION_TRANS_DATA, null, RequestType.GET, lListenPack, lockButton);
	}
	/// <summary>
	/// Rebuilds mTrans_Data from the text cached under the "Trans_Data" key by OnTrans_Data,
	/// allowing the data to be used before or without a fresh request; it overwrites any value
	/// already held in the field.
	/// </summary>
	public void LoadTrans_Data() {
		// string.Empty is the fallback passed to GetString when nothing has been cached yet.
		var cachedData = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Trans_Data", string.Empty);
		mTrans_Data = (APIClass.Trans_Data) ApiGenerator.Instance.JSONPopulate(cachedData, typeof(APIClass.Trans_Data));
	}
	private void OnTrans_Data(DataPack pack) {
		// Only text that passes Utility.StringCheck is written to the cache, so a reply failing
		// that check leaves the earlier stored copy in place, while the field below is still
		// repopulated from the new text.
		if(Utility.StringCheck(pack.apiText)) {
			// The key must stay identical to the one read in LoadTrans_Data, or cached data will
			// not be found.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("Trans_Data", pack.apiText);
		}
		mTrans_Data = (APIClass.Trans_Data) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Trans_Data));
	}
	/// <summary>
	/// Returns whichever of LoadTrans_Data or OnTrans_Data last wrote the field.
	/// </summary>
	public APIClass.Trans_Data GetTrans_Data() {
		return mTrans_Data;
	}


	// Getter
	public string PlatformID { get { return m_PlatformID; } }
	/// <summary>
	/// Exposes the stored token as last assigned by SetToken.
	/// </summary>
	public string Token { get { return m_Token; } }


	// Setter
	public void SetPlatformID(string id) {
		// Stores the id without validation; a null or empty value is kept as given.
		m_PlatformID = id;
	}

	/// <summary>
	/// Replaces the stored token directly; the Token getter returns this value afterwards.
	/// </summary>
	public void SetToken(string token) {
		m_Token = token;
	}
}
