/*
 * Wraps game server endpoints as thin request methods on the GameAPI singleton, covering
 * exploration, friends, gacha, login, mail, master data, missions, arena lists and player
 * purchases. Each request method builds a ListenPack from an optional parse handler, the caller's
 * callback and userData, fills a string-keyed form dictionary with its arguments, and passes the
 * dictionary, a POST or GET verb and the lockButton flag to HttpRequestToServer. Where a parse
 * handler is given, it turns the response text into an APIClass object and stores it in a matching
 * m-prefixed field, which a Get method returns; each parsed reply replaces the previous one.
 * Master data is also kept as raw text in ObscuredPrefs, so LoadMaster_Data can rebuild it without
 * a request.
 */
using UnityEngine;
using ElneRo;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
	//開拓_開拓段階解放
	public void Explore_Explore_Lv_Up(string map_id, bool useItem, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// No parse handler is passed, so nothing from the level-up reply is stored on this class,
		// and there is no getter for it; any use of the reply is left to callback.
		ListenPack listener = createListenPack(null, callback, userData);
		// Keys must match the server's field names. Dictionary.Add throws ArgumentException if the
		// same key is added twice, so each key may appear only once in a request.
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("map_id", map_id);
		// useItem is stored as a boxed bool; how it is written into the request body is decided by
		// HttpRequestToServer, not here.
		formData.Add("useItem", useItem);

		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_LV_UP, formData, RequestType.POST, listener, lockButton);
	}

	// 開拓_開拓領過獎勵
	public void Explore_Explore_Receive_Award(string map_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Registering OnExplore_Explore_Receive_Award as the parse step is what makes
		// GetExplore_Explore_Receive_Award hold this map's award data once the reply has been
		// handled.
		ListenPack listener = createListenPack(OnExplore_Explore_Receive_Award, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("map_id", map_id);

		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_RECEIVE_AWARD, formData, RequestType.POST, listener, lockButton);
	}

	void OnExplore_Explore_Receive_Award(DataPack pack)
	{
		// The as cast yields null instead of throwing when JSONPopulate returns an object of
		// another type, so the stored field, and the getter, can be null after an unparseable
		// reply.
		mExplore_Explore_Receive_Award = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Explore_Explore_Receive_Award)) as APIClass.Explore_Explore_Receive_Award;
	}

	/// <summary>
	/// Returns the last parsed award reply only. Until a reply has been parsed it returns whatever
	/// the field already held, and a later claim on another map replaces it.
	/// </summary>
	public APIClass.Explore_Explore_Receive_Award GetExplore_Explore_Receive_Award()
	{
		return mExplore_Explore_Receive_Award;
	}

	// 開拓_開拓開始
	public void Explore_Explore_Start(string map_id, int difficulty_type, string[] unit_list, int explore_timereward_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Starting an exploration stores no reply here; the caller must refresh with
		// Explore_Get_Explore_List to see the new progress through a getter.
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("map_id", map_id);
		formData.Add("difficulty_type", difficulty_type);
		// The whole unit array goes in under a single key; turning it into form text is left to
		// HttpRequestToServer.
		formData.Add("unit_list", unit_list);
		formData.Add("explore_timereward_id", explore_timereward_id);

		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_START, formData, RequestType.POST, listener, lockButton);
	}

	// 開拓_開拓進度
	public void Explore_Get_Explore_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Progress is fetched with GET and null form data, so this request carries no parameters
		// of its own.
		ListenPack listener = createListenPack(OnExplore_Get_Explore_List, callback, userData);

		HttpRequestToServer(ACTION_EXPLORE_GET_EXPLORE_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnExplore_Get_Explore_List(DataPack pack)
	{
		mExplore_Get_Explore_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Explore_Get_Explore_List)) as APIClass.Explore_Get_Explore_List;
	}

	/// <summary>
	/// Holds the reply of the most recent Explore_Get_Explore_List call, not live progress; it
	/// changes only when another list reply is parsed.
	/// </summary>
	public APIClass.Explore_Get_Explore_List GetExplore_Get_Explore_List()
	{
		return mExplore_Get_Explore_List;
	}

	// 朋友_同意申請
	public void Friend_Agree(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Accepting one request by uid is parsed and stored, while Friend_Apply and Friend_Reject
		// pass no handler and store nothing.
		ListenPack listener = createListenPack(OnFriend_Agree, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("uid", uid);

		HttpRequestToServer(ACTION_FRIEND_AGREE, formData, RequestType.POST, listener, lockButton);
	}

	void OnFriend_Agree(DataPack pack)
	{
		mFriend_Agree = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Agree)) as APIClass.Friend_Agree;
	}

	public APIClass.Friend_Agree GetFriend_Agree()
	{
		return mFriend_Agree;
	}

	// 朋友_同意全部
	public void Friend_Agree_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnFriend_Agree_All, callback, userData);

		// Takes no uid, so it is sent as GET with no form data, unlike Friend_Agree, which posts
		// the uid.
		HttpRequestToServer(ACTION_FRIEND_AGREE_ALL, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_Agree_All(DataPack pack)
	{
		mFriend_Agree_All = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Agree_All)) as APIClass.Friend_Agree_All;
	}

	/// <summary>
	/// The all-accept reply is kept in its own field, separate from the single-accept one, so each
	/// getter reflects only its own endpoint.
	/// </summary>
	public APIClass.Friend_Agree_All GetFriend_Agree_All()
	{
		return mFriend_Agree_All;
	}

	// 朋友_同意列表
	public void Friend_Agree_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnFriend_Agree_List, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_AGREE_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_Agree_List(DataPack pack)
	{
		mFriend_Agree_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Agree_List)) as APIClass.Friend_Agree_List;
	}

	public APIClass.Friend_Agree_List GetFriend_Agree_List()
	{
		return mFriend_Agree_List;
	}

	// 朋友_送出申請
	public void Friend_Apply(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("uid", uid);

		HttpRequestToServer(ACTION_FRIEND_APPLY, formData, RequestType.POST, listener, lockButton);
	}

	// 朋友_已讀紅點
	public void Friend_Disable_New(int type, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		// type is passed through as an int with no check on its range here.
		formData.Add("type", type);

		HttpRequestToServer(ACTION_FRIEND_DISABLE_NEW, formData, RequestType.POST, listener, lockButton);
	}

	// 朋友_好友贈點
	public void Friend_Giftap(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("uid", uid);

		HttpRequestToServer(ACTION_FRIEND_GIFTAP, formData, RequestType.POST, listener, lockButton);
	}

	// 朋友_好友全部贈點
	public void Friend_Giftap_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The bulk gift reply is parsed and stored, whereas the single-uid Friend_Giftap above
		// passes no handler and stores nothing.
		ListenPack listener = createListenPack(OnFriend_Giftap_All, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_GIFTAP_ALL, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_Giftap_All(DataPack pack)
	{
		mFriend_Giftap_All = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Giftap_All)) as APIClass.Friend_Giftap_All;
	}

	public APIClass.Friend_Giftap_All GetFriend_Giftap_All()
	{
		return mFriend_Giftap_All;
	}

	// 朋友_好友列表
	public void Friend_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnFriend_List, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_List(DataPack pack)
	{
		mFriend_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_List)) as APIClass.Friend_List;
	}

	/// <summary>
	/// Returns the last parsed friend list; actions such as Friend_Remove or Friend_Agree do not
	/// change this field, so it stays as it was until Friend_List runs again.
	/// </summary>
	public APIClass.Friend_List GetFriend_List()
	{
		return mFriend_List;
	}

	// 朋友_領取讚讚
	public void Friend_Receiveap(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("uid", uid);

		HttpRequestToServer(ACTION_FRIEND_RECEIVEAP, formData, RequestType.POST, listener, lockButton);
	}

	// 朋友_領取全部讚讚
	public void Friend_Receiveap_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Receiving from all friends uses GET with no form data; the single-uid Friend_Receiveap
		// posts the uid and stores nothing.
		ListenPack listener = createListenPack(OnFriend_Receiveap_All, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_RECEIVEAP_ALL, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_Receiveap_All(DataPack pack)
	{
		mFriend_Receiveap_All = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Receiveap_All)) as APIClass.Friend_Receiveap_All;
	}

	public APIClass.Friend_Receiveap_All GetFriend_Receiveap_All()
	{
		return mFriend_Receiveap_All;
	}

	// 朋友_推薦列表
	public void Friend_Recommend_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnFriend_Recommend_List, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_RECOMMEND_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_Recommend_List(DataPack pack)
	{
		// The recommend list reply goes into mFriend_Recommend_List only.
		mFriend_Recommend_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Recommend_List)) as APIClass.Friend_Recommend_List;
	}

	public APIClass.Friend_Recommend_List GetFriend_Recommend_List()
	{
		return mFriend_Recommend_List;
	}

	// 朋友_推薦列表重新整理
	public void Friend_Refresh_Recommend(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnFriend_Refresh_Recommend, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_REFRESH_RECOMMEND, null, RequestType.GET, listener, lockButton);
	}

	void OnFriend_Refresh_Recommend(DataPack pack)
	{
		// A refresh stores into its own field, mFriend_Refresh_Recommend, so
		// GetFriend_Recommend_List keeps returning the older list after a refresh.
		mFriend_Refresh_Recommend = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Refresh_Recommend)) as APIClass.Friend_Refresh_Recommend;
	}

	public APIClass.Friend_Refresh_Recommend GetFriend_Refresh_Recommend()
	{
		return mFriend_Refresh_Recommend;
	}

	// 朋友_拒絕申請
	public void Friend_Reject(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("uid", uid);

		HttpRequestToServer(ACTION_FRIEND_REJECT, formData, RequestType.POST, listener, lockButton);
	}

	// 朋友_拒絕全部
	public void Friend_Reject_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Rejecting all requests has no parse handler, so its reply is not stored.
		ListenPack listener = createListenPack(null, callback, userData);

		HttpRequestToServer(ACTION_FRIEND_REJECT_ALL, null, RequestType.GET, listener, lockButton);
	}

	// 朋友_移除好友
	public void Friend_Remove(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("uid", uid);

		HttpRequestToServer(ACTION_FRIEND_REMOVE, formData, RequestType.POST, listener, lockButton);
	}

	// 朋友_搜尋
	public void Friend_Search(string nickname, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnFriend_Search, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		// nickname is sent as given, with no empty or length check in this method.
		formData.Add("nickname", nickname);

		HttpRequestToServer(ACTION_FRIEND_SEARCH, formData, RequestType.POST, listener, lockButton);
	}

	void OnFriend_Search(DataPack pack)
	{
		mFriend_Search = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Search)) as APIClass.Friend_Search;
	}

	public APIClass.Friend_Search GetFriend_Search()
	{
		return mFriend_Search;
	}

	// 祭壇_召喚
	public void Gacha_Draw(string gacha_series_id, string gacha_id, int allow_10_draw, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The series id and gacha id are both sent, so the draw is addressed by the pair, not by
		// gacha_id alone.
		ListenPack listener = createListenPack(OnGacha_Draw, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("gacha_series_id", gacha_series_id);
		formData.Add("gacha_id", gacha_id);
		// allow_10_draw is sent as an int, not a bool; its value is passed through unchanged.
		formData.Add("allow_10_draw", allow_10_draw);

		HttpRequestToServer(ACTION_GACHA_DRAW, formData, RequestType.POST, listener, lockButton);
	}

	void OnGacha_Draw(DataPack pack)
	{
		mGacha_Draw = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Gacha_Draw)) as APIClass.Gacha_Draw;
	}

	public APIClass.Gacha_Draw GetGacha_Draw()
	{
		return mGacha_Draw;
	}

	// 祭壇_列表
	public void Gacha_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnGacha_List, callback, userData);

		HttpRequestToServer(ACTION_GACHA_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnGacha_List(DataPack pack)
	{
		mGacha_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Gacha_List)) as APIClass.Gacha_List;
	}

	/// <summary>
	/// Returns the last parsed gacha list, which only changes when Gacha_List is called again.
	/// </summary>
	public APIClass.Gacha_List GetGacha_List()
	{
		return mGacha_List;
	}

	// Session
	public void Login(string server_number, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnLogin, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		// platform_id and token_9s are read from GameAPI.Instance properties at call time, so
		// whatever they hold at that moment is what gets sent.
		formData.Add("platform_id", GameAPI.Instance.PlatformID);
		formData.Add("server_number", server_number);
		formData.Add("token_9s", GameAPI.Instance.Token);
		// token_push falls back to the text "0" when the Firebase token fails StringCheck; for
		// example, with no token yet the server receives "0" rather than an empty field.
		formData.Add("token_push", Utility.StringCheck(GameManager.Instance.FirebaseToken) ? GameManager.Instance.FirebaseToken : "0");

		HttpRequestToServer(ACTION_LOGIN, formData, RequestType.POST, listener, lockButton);
	}

	void OnLogin(DataPack pack)
	{
		// The parsed login is stored before the uid and master_version are written to the Unity
		// log, so GetLogin reflects this reply once the handler has run.
		mLogin = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Login)) as APIClass.Login;
		Debug.Log($"uid : {mLogin.uid}");
		Debug.Log($"master_version : {mLogin.master_version}");
	}

	public APIClass.Login GetLogin()
	{
		return mLogin;
	}

	// 信箱_刪除
	public void Mail_Delete(int[] mail_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Deletion takes an array, so several mails are removed in one request; the array is added
		// as one value under mail_id.
		ListenPack listener = createListenPack(OnMail_Delete, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("mail_id", mail_id);

		HttpRequestToServer(ACTION_MAIL_DELETE, formData, RequestType.POST, listener, lockButton);
	}

	void OnMail_Delete(DataPack pack)
	{
		mMail_Delete = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Delete)) as APIClass.Mail_Delete;
	}

	public APIClass.Mail_Delete GetMail_Delete()
	{
		return mMail_Delete;
	}

	// 信箱_檢視
	public void Mail_Detail(int mail_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Viewing takes a single int id, unlike delete and receive, which take arrays.
		ListenPack listener = createListenPack(OnMail_Detail, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("mail_id", mail_id);

		HttpRequestToServer(ACTION_MAIL_DETAIL, formData, RequestType.POST, listener, lockButton);
	}

	void OnMail_Detail(DataPack pack)
	{
		mMail_Detail = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Detail)) as APIClass.Mail_Detail;
	}

	public APIClass.Mail_Detail GetMail_Detail()
	{
		return mMail_Detail;
	}

	// 信箱_檢視列表
	public void Mail_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnMail_List, callback, userData);

		HttpRequestToServer(ACTION_MAIL_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnMail_List(DataPack pack)
	{
		mMail_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_List)) as APIClass.Mail_List;
	}

	public APIClass.Mail_List GetMail_List()
	{
		return mMail_List;
	}

	// 信箱_領取
	public void Mail_Receive(int[] mail_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Receiving posts an array of mail ids; the combined reply for all of them is stored in
		// mMail_Receive.
		ListenPack listener = createListenPack(OnMail_Receive, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("mail_id", mail_id);

		HttpRequestToServer(ACTION_MAIL_RECEIVE, formData, RequestType.POST, listener, lockButton);
	}

	void OnMail_Receive(DataPack pack)
	{
		mMail_Receive = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Receive)) as APIClass.Mail_Receive;
	}

	public APIClass.Mail_Receive GetMail_Receive()
	{
		return mMail_Receive;
	}

	// 信箱_領取全部
	public void Mail_Receiveall(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnMail_Receiveall, callback, userData);

		// Receive-all needs no ids, so it is a GET with null form data, and its reply goes into a
		// field separate from Mail_Receive.
		HttpRequestToServer(ACTION_MAIL_RECEIVEALL, null, RequestType.GET, listener, lockButton);
	}

	void OnMail_Receiveall(DataPack pack)
	{
		mMail_Receiveall = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Receiveall)) as APIClass.Mail_Receiveall;
	}

	public APIClass.Mail_Receiveall GetMail_Receiveall()
	{
		return mMail_Receiveall;
	}

	// 主資料
	public void Master_Data(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnMaster_Data, callback, userData);

		HttpRequestToServer(ACTION_MASTER_DATA, null, RequestType.GET, listener, lockButton);
	}
	/// <summary>
	/// Rebuilds master data from the text cached by OnMaster_Data without a network call. With
	/// nothing cached, string.Empty is what gets parsed, and the result replaces any master data
	/// already held.
	/// </summary>
	public void LoadMaster_Data()
	{
		string _json = ObscuredPrefs.GetString("Master_Data", string.Empty);
		mMaster_Data = ApiGenerator.Instance.JSONPopulate(_json, typeof(APIClass.Master_Data)) as APIClass.Master_Data;
	}
	void OnMaster_Data(DataPack pack)
	{
		// Only text that passes StringCheck is cached, so a failing reply leaves the previously
		// saved copy in ObscuredPrefs.
		if(Utility.StringCheck(pack.apiText))
		{
			ObscuredPrefs.SetString("Master_Data", pack.apiText);
		}
		// Parsing runs whether or not the text was cached, so mMaster_Data is replaced even by a
		// reply that was not saved.
		mMaster_Data = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Master_Data)) as APIClass.Master_Data;
	}

	public APIClass.Master_Data GetMaster_Data()
	{
		return mMaster_Data;
	}

	// 主資料版本
	public void Master_Version(OnCallback callback = null, bool lockButton = true, object userData = null)
	{
		// This is the only request here whose callback defaults to null, so it can be fired with
		// no arguments just to refresh mMaster_Version.
		ListenPack listener = createListenPack(OnMaster_Version, callback, userData);

		HttpRequestToServer(ACTION_MASTER_VERSION, null, RequestType.GET, listener, lockButton);
	}

	void OnMaster_Version(DataPack pack)
	{
		// The version is stored apart from mMaster_Data; comparing the two, and deciding when to
		// call Master_Data again, is left to the caller.
		mMaster_Version = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Master_Version)) as APIClass.Master_Version;
	}

	public APIClass.Master_Version GetMaster_Version()
	{
		return mMaster_Version;
	}

	// 活動_完成
	public void Mission_Complete(string mission_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// mission_id is posted as a string; the reply for that mission is stored and replaced by
		// the next completion.
		ListenPack listener = createListenPack(OnMission_Complete, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("mission_id", mission_id);

		HttpRequestToServer(ACTION_MISSION_COMPLETE, formData, RequestType.POST, listener, lockButton);
	}

	void OnMission_Complete(DataPack pack)
	{
		mMission_Complete = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mission_Complete)) as APIClass.Mission_Complete;
	}

	public APIClass.Mission_Complete GetMission_Complete()
	{
		return mMission_Complete;
	}

	/// <summary>
	/// Missions are listed by GET with no parameters; the parsed list is kept until this method is
	/// called again.
	/// </summary>
	public void Mission_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnMission_List, callback, userData);

		HttpRequestToServer(ACTION_MISSION_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnMission_List(DataPack pack)
	{
		mMission_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mission_List)) as APIClass.Mission_List;
	}

	public APIClass.Mission_List GetMission_List()
	{
		return mMission_List;
	}

	//玩家領取開寶箱
	public void Player_Accept_Stage_Treasure(string box_id,ENUM.TreasureBoxType boxType, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Claiming a treasure box stores no reply here; only callback sees the outcome.
		ListenPack listener = createListenPack(null, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		formData.Add("box_id", box_id);
		// The enum is cast to int, so the server receives the member's numeric value; reordering
		// or renumbering TreasureBoxType changes what is sent.
		formData.Add("box_type", (int)boxType);

		HttpRequestToServer(ACTION_PLAYER_ACCEPT_STAGE_TREASURE, formData, RequestType.POST, listener, lockButton);
	}

	/// <summary>
	/// The arena mission list is fetched apart from Mission_List and kept in its own field.
	/// </summary>
	public void Player_Arena_Mission_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnPlayer_Arena_Mission_List, callback, userData);

		HttpRequestToServer(ACTION_PLAYER_ARENA_MISSION_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnPlayer_Arena_Mission_List(DataPack pack)
	{
		mPlayer_Arena_Mission_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Arena_Mission_List)) as APIClass.Player_Arena_Mission_List;
	}

	public APIClass.Player_Arena_Mission_List GetPlayer_Arena_Mission_List()
	{
		return mPlayer_Arena_Mission_List;
	}

	// 玩家_競技場排名列表
	public void Player_Arena_Ranking_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The ranking list is fetched by GET and stored whole; GetPlayer_Arena_Ranking_List
		// returns that last snapshot.
		ListenPack listener = createListenPack(OnPlayer_Arena_Ranking_List, callback, userData);

		HttpRequestToServer(ACTION_PLAYER_ARENA_RANKING_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnPlayer_Arena_Ranking_List(DataPack pack)
	{
		mPlayer_Arena_Ranking_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Arena_Ranking_List)) as APIClass.Player_Arena_Ranking_List;
	}

	public APIClass.Player_Arena_Ranking_List GetPlayer_Arena_Ranking_List()
	{
		return mPlayer_Arena_Ranking_List;
	}

	// 玩家_購買體力
	public void Player_Buy_Ap( OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Buying stamina sends no quantity; it is a GET with null form data.
		ListenPack listener = createListenPack(OnPlayer_Buy_Ap, callback, userData);

		HttpRequestToServer(ACTION_PLAYER_BUY_AP, null, RequestType.GET, listener, lockButton);
	}

	void OnPlayer_Buy_Ap(DataPack pack)
	{
		mPlayer_Buy_Ap = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Ap)) as APIClass.Player_Buy_Ap;
	}

	public APIClass.Player_Buy_Ap GetPlayer_Buy_Ap()
	{
		return mPlayer_Buy_Ap;
	}

	// 玩家_使用鑽石購買金幣
	public void Player_Buy_Gold(int quantity, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnPlayer_Buy_Gold, callback, userData);
		Dictionary<string, object> formData = new Dictionary<string, object>();
		// quantity is sent as given, with no check on zero or negative values in this method.
		formData.Add("quantity", quantity);

		HttpRequestToServer(ACTION_PLAYER_BUY_GOLD, formData, RequestType.POST, listener, lockButton);
	}

	void OnPlayer_Buy_Gold(DataPack pack)
	{
		mPlayer_Buy_Gold = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Gold)) as APIClass.Player_Buy_Gold;
	}

	public APIClass.Player_Buy_Gold GetPlayer_Buy_Gold()
	{
		return mPlayer_Buy_Gold;
	}

	// 玩家_購買水晶列表
	public void Player_Buy_Quartz_List( OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The quartz product list is fetched and stored; Player_Buy_Quartz_Order then takes an id
		// naming the entry to order.
		ListenPack listener = createListenPack(OnPlayer_Buy_Quartz_List, callback, userData);

		HttpRequestToServer(ACTION_PLAYER_BUY_QUARTZ_LIST, null, RequestType.GET, listener, lockButton);
	}

	void OnPlayer_Buy_Quartz_List(DataPack pack)
	{
		mPlayer_Buy_Quartz_List = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Quartz_List)) as APIClass.Player_Buy_Quartz_List;
	}

	public APIClass.Player_Buy_Quartz_List GetPlayer_Buy_Quartz_List()
	{
		return mPlayer_Buy_Quartz_List;
	}

	// 玩家_建立購買宣告
	public void Player_Buy_Quartz_Order( string id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack listener = createListenPack(OnPlayer_Buy_Quartz_Order, callback, userData);

		Dictionary<string, object> formData = new Dictionary<string, object>();
		// id is the only form field for the order; the parsed order reply is kept in
		// mPlayer_Buy_Quartz_Order.
		formData.Add("id", id);

		HttpRequestToServer(ACTION_PLAYER_BUY_QUARTZ_ORDER, formData, RequestType.POST, listener, lockButton);
	}

	void OnPlayer_Buy_Quartz_Order(DataPack pack)
	{
		mPlayer_Buy_Quartz_Order = ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Quartz_Order)) as APIClass.Player_Buy_Quartz_Order;
	}

	/// <summary>
	/// Returns the last parsed order reply only; it is replaced by the next Player_Buy_Quartz_Order
	/// reply that is parsed.
	/// </summary>
	public APIClass.Player_Buy_Quartz_Order GetPlayer_Buy_Quartz_Order()
	{
		return mPlayer_Buy_Quartz_Order;
	}
}
