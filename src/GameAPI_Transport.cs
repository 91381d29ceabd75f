/*
 * Declares part of the GameAPI singleton: the callback delegate types, the local error codes, the
 * table of request action names, the obscured domain, key and IV strings with plain version
 * settings, and the classes that carry one request's result and its listener. A ListenPack is the
 * per-request record: its packID keys an entry in the singleton's listenPackPool, and each of its
 * three finishing methods removes that entry. Results reach callers through DataPack. When the
 * singleton's onError hook is set, both callAction and callFailed pass the caller's callback to
 * that hook as a UnityAction, so the hook decides whether and when the callback runs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
	/// <summary>
	/// Delegate shape for a handler that gets only the response text as a string, without the
	/// DataPack around it.
	/// </summary>
	public delegate void NotificationDelegate(string apiText);

	/// <summary>
	/// Signature of the caller's completion callback. ListenPack passes DataPack.apiResult (which
	/// callFailed always passes as false), the error code, and the pack's userData unchanged.
	/// </summary>
	public delegate void OnCallback(bool isSuccess, int errorCode, object userData);

	/// <summary>
	/// Signature of the singleton's onError hook. The UnityAction argument wraps the caller's
	/// callback, and in callFailed the pool removal as well. Neither happens unless the hook
	/// invokes it, and the hook may do so later.
	/// </summary>
	public delegate void OnError(int errorCode, UnityAction action);

	/// <summary>
	/// Signature of a pack's receiveback. It gets the whole DataPack, including apiData and
	/// apiText, rather than the flat arguments OnCallback receives. callAction invokes it only when
	/// apiResult is true.
	/// </summary>
	public delegate void OnReceive(DataPack pack);

	private static readonly string KEY_STATUS = "status";

	private static readonly string KEY_MESSAGE = "message";

	/// <summary>
	/// Client-side error codes. ERROR_CODE_NONE is the default for DataPack.errorCode, so a pack
	/// whose code is never set reports 0. The failure codes are spaced by ten (100, 110, 120, 130).
	/// </summary>
	private static readonly int ERROR_CODE_NONE = 0;

	private static readonly int ERROR_CODE_NETWORK_NOT_REACHABLE = 100;

	private static readonly int ERROR_CODE_TIME_OUT = 110;

	private static readonly int ERROR_CODE_HTTP_FAILED = 120;

	private static readonly int ERROR_CODE_INCORRECTFORMAT = 130;

	/// <summary>
	/// Request action names. Most have the form prefix/operation with one slash, while a few, such
	/// as login, master_data and server_list, have no prefix. They are static readonly fields
	/// rather than const, so callers read them from the field at run time.
	/// </summary>
	private static readonly string ACTION_AB_VERSION = "ab_version";

	private static readonly string ACTION_CAVE_BUY_RESET_COUNT = "cave/buy_reset_count";

	private static readonly string ACTION_CAVE_CURRENT = "cave/current";

	private static readonly string ACTION_CAVE_FIGHT_END = "cave/fight_end";

	private static readonly string ACTION_CAVE_FIGHT_START = "cave/fight_start";

	private static readonly string ACTION_CAVE_RESET = "cave/reset";

	private static readonly string ACTION_CAVE_SPECIAL_FIGHT_START = "cave/special_fight_start";

	private static readonly string ACTION_CAVE_SWEEP = "cave/sweep";

	private static readonly string ACTION_CONVERT_EDITOR_DATA = "DataConvert/convert_editor_data";

	private static readonly string ACTION_DUNGEON_FIGHT_START = "dungeon/fight_start";

	private static readonly string ACTION_DUNGEON_FIGHT_VICTORY = "dungeon/fight_victory";

	private static readonly string ACTION_DUNGEON_LIST = "dungeon/list";

	private static readonly string ACTION_DUNGEON_SWEEP = "dungeon/sweep";

	private static readonly string ACTION_EDITOR_DATA = "editor_data";

	private static readonly string ACTION_EVENT_CHECK_ACTIVITY_EVENT = "event/check_activity_event";

	private static readonly string ACTION_EVENT_DAU_RECLAIM = "event/dau_reclaim";

	private static readonly string ACTION_EVENT_DAU_SIGN_IN = "event/dau_sign_in";

	private static readonly string ACTION_EVENT_EXCHANGE_RECEIVE = "event/exchange_receive";

	private static readonly string ACTION_EVENT_FIRST_REWARD_LIST = "event/first_reward_list";

	private static readonly string ACTION_EVENT_FIRST_TRANSACTION = "event/first_transaction";

	private static readonly string ACTION_EVENT_FIRST_TRANSACTION_RECEIVE = "event/first_transaction_receive";

	private static readonly string ACTION_EVENT_GET_ACTIVITY_LIST = "event/get_activity_list";

	private static readonly string ACTION_EVENT_GET_COST_REWARD_LIST = "event/get_cost_reward_list";

	private static readonly string ACTION_EVENT_GET_DAU_REWARD_LIST = "event/get_dau_reward_list";

	private static readonly string ACTION_EVENT_GET_EXCHANGE_LIST = "event/get_exchange_list";

	private static readonly string ACTION_EVENT_GET_GRAND_TOTAL_COMSUME_REWARD_LIST = "event/get_grand_total_comsume_reward_list";

	private static readonly string ACTION_EVENT_GET_GRAND_TOTAL_COST_REWARD_LIST = "event/get_grand_total_cost_reward_list";

	private static readonly string ACTION_EVENT_GET_IAP_LIST = "event/get_iap_list";

	private static readonly string ACTION_EVENT_GET_SHOP_SALE_LIST = "event/get_shop_sale_list";

	private static readonly string ACTION_EVENT_GET_SIGN_IN_FORM = "event/get_sign_in_form";

	private static readonly string ACTION_EVENT_GET_SIGN_IN_REWARD = "event/get_sign_in_reward";

	private static readonly string ACTION_EVENT_GET_TURNTABLE_DATA = "event/get_turntable_data";

	private static readonly string ACTION_EVENT_GET_TURNTABLE_LIST = "event/get_turntable_list";

	private static readonly string ACTION_EVENT_GRAND_TOTAL_COMSUME_RECEIVE = "event/grand_total_comsume_receive";

	private static readonly string ACTION_EVENT_GRAND_TOTAL_COST_RECEIVE = "event/grand_total_cost_receive";

	private static readonly string ACTION_EVENT_LIST_OF_AWARDS = "event/list_of_awards";

	private static readonly string ACTION_EVENT_SHOP_SALE_RECEIVE = "event/shop_sale_receive";

	private static readonly string ACTION_EVENT_SINGLE_COST_RECEIVE = "event/single_cost_receive";

	private static readonly string ACTION_EVENT_TURNTABLE_LIST_RECEIVE = "event/turntable_list_receive";

	private static readonly string ACTION_EVENT_TURNTABLE_LOTTERY = "event/turntable_lottery";

	private static readonly string ACTION_EXPLORE_EXPLORE_FINISH_QUARTZ = "explore/explore_finish_quartz";

	private static readonly string ACTION_EXPLORE_EXPLORE_ID_UNLOCK = "explore/explore_id_unlock";

	private static readonly string ACTION_EXPLORE_EXPLORE_LV_UP = "explore/explore_lv_up";

	private static readonly string ACTION_EXPLORE_EXPLORE_RECEIVE_AWARD = "explore/explore_receive_award";

	private static readonly string ACTION_EXPLORE_EXPLORE_START = "explore/explore_start";

	private static readonly string ACTION_EXPLORE_GET_EXPLORE_LIST = "explore/get_explore_list";

	private static readonly string ACTION_FRIEND_AGREE = "friend/agree";

	private static readonly string ACTION_FRIEND_AGREE_ALL = "friend/agree_all";

	private static readonly string ACTION_FRIEND_AGREE_LIST = "friend/agree_list";

	private static readonly string ACTION_FRIEND_APPLY = "friend/apply";

	private static readonly string ACTION_FRIEND_DISABLE_NEW = "friend/disable_new";

	private static readonly string ACTION_FRIEND_GIFTAP = "friend/giftap";

	private static readonly string ACTION_FRIEND_GIFTAP_ALL = "friend/giftap_all";

	private static readonly string ACTION_FRIEND_LIST = "friend/list";

	private static readonly string ACTION_FRIEND_RECEIVEAP = "friend/receiveap";

	private static readonly string ACTION_FRIEND_RECEIVEAP_ALL = "friend/receiveap_all";

	private static readonly string ACTION_FRIEND_RECOMMEND_LIST = "friend/recommend_list";

	private static readonly string ACTION_FRIEND_REFRESH_RECOMMEND = "friend/refresh_recommend";

	private static readonly string ACTION_FRIEND_REJECT = "friend/reject";

	private static readonly string ACTION_FRIEND_REJECT_ALL = "friend/reject_all";

	private static readonly string ACTION_FRIEND_REMOVE = "friend/remove";

	private static readonly string ACTION_FRIEND_SEARCH = "friend/search";

	private static readonly string ACTION_GACHA_DRAW = "gacha/draw";

	private static readonly string ACTION_GACHA_LIST = "gacha/list";

	private static readonly string ACTION_LOGIN = "login";

	private static readonly string ACTION_MAIL_DELETE = "mail/delete";

	private static readonly string ACTION_MAIL_DETAIL = "mail/detail";

	private static readonly string ACTION_MAIL_LIST = "mail/list";

	private static readonly string ACTION_MAIL_RECEIVE = "mail/receive";

	private static readonly string ACTION_MAIL_RECEIVEALL = "mail/receiveall";

	private static readonly string ACTION_MASTER_DATA = "master_data";

	private static readonly string ACTION_MASTER_VERSION = "master_version";

	private static readonly string ACTION_MISSION_COMPLETE = "mission/complete";

	private static readonly string ACTION_MISSION_LIST = "mission/list";

	private static readonly string ACTION_PLAYER_ACCEPT_STAGE_TREASURE = "player/accept_stage_treasure";

	private static readonly string ACTION_PLAYER_ARENA_MISSION_LIST = "player/arena_mission_list";

	private static readonly string ACTION_PLAYER_ARENA_RANKING_LIST = "player/arena_ranking_list";

	private static readonly string ACTION_PLAYER_BUY_AP = "player/buy_ap";

	private static readonly string ACTION_PLAYER_BUY_GOLD = "player/buy_gold";

	private static readonly string ACTION_PLAYER_BUY_QUARTZ_LIST = "player/buy_quartz_list";

	private static readonly string ACTION_PLAYER_BUY_QUARTZ_ORDER = "player/buy_quartz_order";

	private static readonly string ACTION_PLAYER_BUY_QUARTZ_RESULT = "player/buy_quartz_result";

	private static readonly string ACTION_PLAYER_BUY_SHOP_ITEM = "player/buy_shop_item";

	private static readonly string ACTION_PLAYER_BUY_SKILL_POINT = "player/buy_skill_point";

	private static readonly string ACTION_PLAYER_BUY_VIP_PACK = "player/buy_vip_pack";

	private static readonly string ACTION_PLAYER_CREATE = "player/create";

	private static readonly string ACTION_PLAYER_ENTER_STAGE = "player/enter_stage";

	private static readonly string ACTION_PLAYER_EQUIP_QUALITY_UP = "player/equip_quality_up";

	private static readonly string ACTION_PLAYER_EQUIP_STAR_DOWN = "player/equip_star_down";

	private static readonly string ACTION_PLAYER_EQUIP_STAR_UP = "player/equip_star_up";

	private static readonly string ACTION_PLAYER_EQUIP_STRENGTHEN = "player/equip_strengthen";

	private static readonly string ACTION_PLAYER_GET_LNG_LIST = "player/get_lng_list";

	private static readonly string ACTION_PLAYER_GET_SOUL_LIST = "player/get_soul_list";

	private static readonly string ACTION_PLAYER_GUARDIAN = "player/guardian";

	private static readonly string ACTION_PLAYER_GUARDIAN_LV_UP = "player/guardian_lv_up";

	private static readonly string ACTION_PLAYER_GUARDIAN_UNLOCK = "player/guardian_unlock";

	private static readonly string ACTION_PLAYER_GUARDIAN_USING = "player/guardian_using";

	private static readonly string ACTION_PLAYER_ITEM = "player/item";

	private static readonly string ACTION_PLAYER_ITEM_FRAG = "player/item_frag";

	private static readonly string ACTION_PLAYER_ITEM_SELL = "player/item_sell";

	private static readonly string ACTION_PLAYER_ITEM_USE = "player/item_use";

	private static readonly string ACTION_PLAYER_LNG_EQUIPPED = "player/lng_equipped";

	private static readonly string ACTION_PLAYER_LNG_EXPANSION = "player/lng_expansion";

	private static readonly string ACTION_PLAYER_LNG_LV_UP = "player/lng_lv_up";

	private static readonly string ACTION_PLAYER_ME = "player/me";

	private static readonly string ACTION_PLAYER_MODIFY_NICKNAME = "player/modify_nickname";

	private static readonly string ACTION_PLAYER_PARTY = "player/party";

	private static readonly string ACTION_PLAYER_PRACTICE_LV_UP = "player/practice_lv_up";

	private static readonly string ACTION_PLAYER_PRACTICE_QUERY = "player/practice_query";

	private static readonly string ACTION_PLAYER_QUERY_BUY_AP = "player/query_buy_ap";

	private static readonly string ACTION_PLAYER_QUERY_BUY_GOLD = "player/query_buy_gold";

	private static readonly string ACTION_PLAYER_QUERY_FATE = "player/query_fate";

	private static readonly string ACTION_PLAYER_QUERY_QUARTZ = "player/query_quartz";

	private static readonly string ACTION_PLAYER_QUERY_VIP_PACK = "player/query_vip_pack";

	private static readonly string ACTION_PLAYER_RANKING_LIST = "player/ranking_list";

	private static readonly string ACTION_PLAYER_RANKING_REALTIME_CHALLENGEBUY = "player/ranking_realtime_challengebuy";

	private static readonly string ACTION_PLAYER_RANKING_REALTIME_CHALLENGERESULT = "player/ranking_realtime_challengeresult";

	private static readonly string ACTION_PLAYER_RANKING_REALTIME_CHALLENGETARGET = "player/ranking_realtime_challengetarget";

	private static readonly string ACTION_PLAYER_RANKING_REALTIME_DOJO = "player/ranking_realtime_dojo";

	private static readonly string ACTION_PLAYER_RANKING_REALTIME_LIST = "player/ranking_realtime_list";

	private static readonly string ACTION_PLAYER_REDEEM_CODE = "player/redeem_code";

	private static readonly string ACTION_PLAYER_REFRESH_RANKING_REALTIME_LIST = "player/refresh_ranking_realtime_list";

	private static readonly string ACTION_PLAYER_REFRESH_SHOP = "player/refresh_shop";

	private static readonly string ACTION_PLAYER_SET_LEADER = "player/set_leader";

	private static readonly string ACTION_PLAYER_SET_PARTY = "player/set_party";

	private static readonly string ACTION_PLAYER_SET_PARTY_ALL = "player/set_party_all";

	private static readonly string ACTION_PLAYER_SET_SIGNATURE = "player/set_signature";

	private static readonly string ACTION_PLAYER_SHOP_INFO = "player/shop_info";

	private static readonly string ACTION_PLAYER_SOUL_EQUIPPED = "player/soul_equipped";

	private static readonly string ACTION_PLAYER_SOUL_EXPANSION = "player/soul_expansion";

	private static readonly string ACTION_PLAYER_SOUL_FRAG_MIXING = "player/soul_frag_mixing";

	private static readonly string ACTION_PLAYER_SOUL_STAR_UP = "player/soul_star_up";

	private static readonly string ACTION_PLAYER_SPECIAL_EQUIP_QUALITY_UP = "player/special_equip_quality_up";

	private static readonly string ACTION_PLAYER_SPECIAL_EQUIP_STRENGTHEN = "player/special_equip_strengthen";

	private static readonly string ACTION_PLAYER_STAGE = "player/stage";

	private static readonly string ACTION_PLAYER_STAGE_CHARGE_SWEEP_COUNT = "player/stage_charge_sweep_count";

	private static readonly string ACTION_PLAYER_STAGE_SUPPORT = "player/stage_support";

	private static readonly string ACTION_PLAYER_STAGE_SWEEP = "player/stage_sweep";

	private static readonly string ACTION_PLAYER_STAGE_TREASURE_INFO = "player/stage_treasure_info";

	private static readonly string ACTION_PLAYER_STAGE_VICTORY = "player/stage_victory";

	private static readonly string ACTION_PLAYER_UNIT = "player/unit";

	private static readonly string ACTION_PLAYER_UNIT_INTIMACY_BATCH_UP = "player/unit_intimacy_batch_up";

	private static readonly string ACTION_PLAYER_UNIT_INTIMACY_UP = "player/unit_intimacy_up";

	private static readonly string ACTION_PLAYER_UNIT_MERGE_FRAGMENT = "player/unit_merge_fragment";

	private static readonly string ACTION_PLAYER_UNIT_QUALITY_UP = "player/unit_quality_up";

	private static readonly string ACTION_PLAYER_UNIT_SKILL_UP = "player/unit_skill_up";

	private static readonly string ACTION_PLAYER_UNIT_STAR_UP = "player/unit_star_up";

	private static readonly string ACTION_PLAYER_UNIT_STRENGTHEN = "player/unit_strengthen";

	private static readonly string ACTION_PLAYER_UNIVERSAL_FRAGMENT = "player/universal_fragment";

	private static readonly string ACTION_PLAYER_USER_INFO = "player/user_info";

	private static readonly string ACTION_PLAYER_USER_TEAMINFO = "player/user_teaminfo";

	private static readonly string ACTION_PLAYER_VIP_STATUS = "player/vip_status";

	private static readonly string ACTION_SERVER_LIST = "server_list";

	private static readonly string ACTION_STORY_CHECK_POINT = "story/check_point";

	private static readonly string ACTION_STORY_LIST = "story/list";

	private static readonly string ACTION_STORY_RESET = "story/reset";

	private static readonly string ACTION_SYSTEM_CORPS_APPLICATION = "system/corps_application";

	private static readonly string ACTION_SYSTEM_CORPS_APPLICATION_CANCEL = "system/corps_application_cancel";

	private static readonly string ACTION_SYSTEM_CORPS_APPLICATION_QUERY = "system/corps_application_query";

	private static readonly string ACTION_SYSTEM_CORPS_APPROVED = "system/corps_approved";

	private static readonly string ACTION_SYSTEM_CORPS_APPROVED_ALL = "system/corps_approved_all";

	private static readonly string ACTION_SYSTEM_CORPS_CREATE = "system/corps_create";

	private static readonly string ACTION_SYSTEM_CORPS_CREATE_CHECK = "system/corps_create_check";

	private static readonly string ACTION_SYSTEM_CORPS_EDIT = "system/corps_edit";

	private static readonly string ACTION_SYSTEM_CORPS_EDIT_ICON = "system/corps_edit_icon";

	private static readonly string ACTION_SYSTEM_CORPS_EDIT_POSITION = "system/corps_edit_position";

	private static readonly string ACTION_SYSTEM_CORPS_EXIT = "system/corps_exit";

	private static readonly string ACTION_SYSTEM_CORPS_GET_MESSAGE = "system/corps_get_message";

	private static readonly string ACTION_SYSTEM_CORPS_INFO_SETTING = "system/corps_info_setting";

	private static readonly string ACTION_SYSTEM_CORPS_JOIN_QUICKLY = "system/corps_join_quickly";

	private static readonly string ACTION_SYSTEM_CORPS_KICK_MEMBER = "system/corps_kick_member";

	private static readonly string ACTION_SYSTEM_CORPS_QUERY = "system/corps_query";

	private static readonly string ACTION_SYSTEM_CORPS_QUERY_MEMBER = "system/corps_query_member";

	private static readonly string ACTION_SYSTEM_CORPS_SEND_MESSAGE = "system/corps_send_message";

	private static readonly string ACTION_SYSTEM_CORPS_SETTING = "system/corps_setting";

	private static readonly string ACTION_SYSTEM_ERROR_REPORT = "system/error_report";

	private static readonly string ACTION_SYSTEM_GET_BANNER = "system/get_banner";

	private static readonly string ACTION_SYSTEM_GET_MARQUEE = "system/get_marquee";

	private static readonly string ACTION_SYSTEM_GET_SETTING = "system/get_setting";

	private static readonly string ACTION_SYSTEM_RECEIVE_SYSTEMREWARD = "system/receive_systemreward";

	private static readonly string ACTION_SYSTEM_SET_SETTING = "system/set_setting";

	private static readonly string ACTION_TEST_ADD_POINT = "test_add_point";

	private static readonly string ACTION_TEST_ITEM = "test_item";

	private static readonly string ACTION_TEST_QUARTZ_ADD = "test_quartz_add";

	private static readonly string ACTION_TEST_UNIT_EQUIP_RESET = "test_unit_equip_reset";

	private static readonly string ACTION_TRANS_DATA = "trans_data";

	/// <summary>
	/// Held as an ObscuredString, like KEY and IV, so the value is kept in obscured form in memory
	/// and decoded when read. The settings that follow are plain strings.
	/// </summary>
	private static readonly ObscuredString DOMAIN = "https://login.example";

	private static readonly string PROJECT = "project99";

	private static readonly string BASE = "api";

	private static readonly string APPVERSION = "1.0.0";

	private static readonly string PLATFORMID = "0000";

	/// <summary>
	/// Key and IV strings, kept obscured in memory in the same way as DOMAIN.
	/// </summary>
	private static readonly ObscuredString KEY = "YOUR_AES_KEY_16B";

	private static readonly ObscuredString IV = "YOUR_AES_IV_16BY";

	private static readonly int TIME_OUT = 30;

	/// <summary>
	/// Outcome of one request. httpResult and apiResult start false and errorCode starts at
	/// ERROR_CODE_NONE, so a fresh pack reads as unsuccessful with code 0 until it is filled in.
	/// callFailed builds one with only errorCode and message set, and apiData and apiText stay null
	/// there.
	/// </summary>
	public class DataPack
	{
		/// <summary>
		/// ListenPack decides success from apiResult alone and does not consult httpResult.
		/// </summary>
		public bool httpResult = false;

		public bool apiResult = false;

		public int errorCode = GameAPI.ERROR_CODE_NONE;

		public string message;

		/// <summary>
		/// Parsed response fields by name; null in packs built by callFailed.
		/// </summary>
		public Dictionary<string, object> apiData;

		/// <summary>
		/// Raw response text; also null in packs built by callFailed.
		/// </summary>
		public string apiText;
	}

	/// <summary>
	/// Listener for one outstanding request, stored under packID in the singleton's listenPackPool.
	/// callAction, callFailed and callNoAction each remove that entry when the pool is not null.
	/// callFailed does this only inside its deferred action, so under an onError hook the entry
	/// stays until the hook runs that action.
	/// </summary>
	public class ListenPack
	{
		/// <summary>
		/// Key of this pack in listenPackPool. It must match the key the pack was stored under, or
		/// the Remove calls here find nothing.
		/// </summary>
		public int packID;

		public OnCallback callback;

		public OnReceive receiveback;

		/// <summary>
		/// Opaque value handed back to callback unchanged, on both success and failure.
		/// </summary>
		public object userData;

		/// <summary>
		/// Delivers a completed response, and the order matters: receiveback sees the data first,
		/// then the pack leaves the pool, then the callback is wrapped and either handed to onError
		/// or run at once. Example: with apiResult true, errorCode 0 and onError set, receiveback
		/// runs, the entry is removed, then onError(0, arg) is called, and the callback fires only
		/// when the hook calls arg. With apiResult false, receiveback is skipped but the other two
		/// steps still happen.
		/// </summary>
		public void callAction(DataPack dataPack)
		{
			if (dataPack.apiResult && receiveback != null)
			{
				receiveback(dataPack);
			}
			// Removal comes before the callback, so code inside the callback already finds this
			// request gone from the pool.
			if (MonoBehaviourSingleton<GameAPI>.Instance.listenPackPool != null)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.listenPackPool.Remove(packID);
			}
			// The closure reads dataPack when it is invoked, not when it is built. A call deferred
			// through onError therefore reports whatever the pack holds at that time.
			UnityAction arg = delegate
			{
				if (callback != null)
				{
					// Logging sits inside the null check, so nothing is logged when no callback is
					// set.
					Debug.Log("isSuccess : " + dataPack.apiResult);
					Debug.Log("ResponseCode : " + dataPack.errorCode);
					callback(dataPack.apiResult, dataPack.errorCode, userData);
				}
			};
			// Every response, successful or not, goes through the hook when one is set. The hook
			// receives the error code to branch on, and the callback runs only if the hook calls
			// arg.
			if (MonoBehaviourSingleton<GameAPI>.Instance.onError != null)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.onError(dataPack.errorCode, arg);
			}
			else
			{
				arg();
			}
		}

		/// <summary>
		/// Reports a failure given as a code and a message. It builds a DataPack with both result
		/// flags false, skips receiveback entirely, and passes the callback only false, the code
		/// and userData, so the message is not forwarded to the caller. Unlike callAction, pool
		/// removal sits inside the deferred action, so if an onError hook never invokes it the pack
		/// stays in listenPackPool.
		/// </summary>
		public void callFailed(int errorCode, string message)
		{
			DataPack dataPack = new DataPack();
			dataPack.httpResult = false;
			dataPack.errorCode = errorCode;
			dataPack.apiResult = false;
			dataPack.message = message;
			UnityAction arg = delegate
			{
				if (MonoBehaviourSingleton<GameAPI>.Instance.listenPackPool != null)
				{
					MonoBehaviourSingleton<GameAPI>.Instance.listenPackPool.Remove(packID);
				}
				if (callback != null)
				{
					callback(false, dataPack.errorCode, userData);
				}
			};
			if (MonoBehaviourSingleton<GameAPI>.Instance.onError != null)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.onError(errorCode, arg);
			}
			else
			{
				arg();
			}
		}

		/// <summary>
		/// Finishes a request silently. It removes the pool entry and runs none of receiveback,
		/// callback or the onError hook, so the caller is never told the outcome.
		/// </summary>
		public void callNoAction()
		{
			if (MonoBehaviourSingleton<GameAPI>.Instance.listenPackPool != null)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.listenPackPool.Remove(packID);
			}
		}
	}

	/// <summary>
	/// Method choice for a request. POST is the first member and so is the enum's default value.
	/// </summary>
	public enum RequestType
	{
		POST,
		GET
	}
}
