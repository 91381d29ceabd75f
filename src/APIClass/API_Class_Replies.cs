using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

// The reply classes after Friend_Giftap_All (API_Class.cs), in the same form: the fields are the reply's keys.

namespace APIClass
{
	public partial class Friend_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// Same form as Friend_Agree: friend_list_data is keyed by the friend's uid.
		/// </summary>
		public Dict<Friend_List_Data> friend_list_data;
		public bool is_gift_max_today;
		public bool is_receive_max_today;
		public int gift_last_count_today;
		public int receive_last_count_today;
		public int friend_max_count;
		public int friend_count;

		//---[END]---Add your code end
	}


	public partial class Friend_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Friend_List_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Nickname nickname;
			public int level;
			public int vip_level;
			public int last_login;
			public bool is_can_ap_gift_today;
			public bool is_can_ap_receive_today;
			public string leader_unit;
			public int leader_unit_lv;
			public int leader_unit_quality_lv;
			public int leader_unit_star_lv;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Friend_Receiveap_All
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Friend_Recommend_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Friend_Refresh_Recommend
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Friend_Search
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Gacha_Draw
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Draw_List[] draw_list;
		public ObscuredBool is_wards;

		//---[END]---Add your code end
	}


	public partial class Gacha_Draw
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Draw_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredString reward_id;
			public ObscuredInt reward_type;
			public ObscuredInt reward_qty;
			public ObscuredInt reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Gacha_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Gacha_List_Data[] gacha_list;

		//---[END]---Add your code end
	}


	public partial class Gacha_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Gacha_List_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredString gacha_series_id;
			public Gachas[] gachas;
			public string title;
			public string title_color_1;
			public string title_color_2;
			public int daily_free_count;
			public int daily_free_last_count;
			public int daily_limit_count;
			public int daily_limit_last_count;
			public int end_time;
			public string inner_bn;
			public string reception_item_id;
			public ObscuredInt consumption;
			public string additional_text;
			public Reward_List[] reward_list;

			//---[END]---Add your code end
		}
		public partial class Gachas : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredString gacha_id;
			public ObscuredInt cost;
			public ObscuredInt frequency;
			public ObscuredInt state;

			//---[END]---Add your code end
		}
		public partial class Reward_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredString id;
			public ObscuredInt type;
			public ObscuredInt quantity;
			public ObscuredInt lv;
			public int sequence;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Login
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public string uid;
		public string session;
		public string master_version;

		//---[END]---Add your code end
	}



	public partial class Mail_Delete
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Mail_Detail
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Mail_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Mail_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Mail_Receiveall
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Master_Version
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public string master_version;
		public string trans_version;
		public string apple_store_url;
		public string google_store_url;

		//---[END]---Add your code end
	}



	public partial class Mission_Complete
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Mission_Complete
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string reward_id;
			public int reward_type;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Mission_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Refresh_Type> refresh_type;

		//---[END]---Add your code end
	}


	public partial class Mission_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Refresh_Type : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Dict<Mission_Data> mission_data;

			public partial class Mission_Data : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int mission_value;
				public int status;

				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Arena_Mission_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Refresh_Type> refresh_type;

		//---[END]---Add your code end
	}


	public partial class Player_Arena_Mission_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Refresh_Type : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Dict<Mission_Data> mission_data;

			public partial class Mission_Data : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int mission_value;
				public int status;

				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Arena_Ranking_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Arena_List_Data> arena_list_data;

		//---[END]---Add your code end
	}


	public partial class Player_Arena_Ranking_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Arena_List_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string rank;
			public int team_power;
			public Nickname nickname;
			public Leader_Unit leader_unit;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		public partial class Leader_Unit : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string unit_id;
			public int lv;
			public int star_lv;
			public int quality_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Buy_Ap
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Player_Buy_Gold
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Buy_Gold buy_gold;

		//---[END]---Add your code end
	}


	public partial class Player_Buy_Gold
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Buy_Gold : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int cost;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Buy_Quartz_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Buy_Quartz_List> buy_quartz_list;

		//---[END]---Add your code end
	}


	public partial class Player_Buy_Quartz_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Buy_Quartz_List : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string product_id;
			public int quartz;
			public string name;
			public string description;
			public string image;
			public int type;
			public int end_time;
			public int use_end_time;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Buy_Quartz_Order
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Buy_Quartz_Order buy_quartz_order;

		//---[END]---Add your code end
	}


	public partial class Player_Buy_Quartz_Order
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Buy_Quartz_Order : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string gameorder;
			public string product_id;
			public string server_number;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Refresh_Ranking_Realtime_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Arena_List_Data> arena_list_data;
		public int arena_rank;
		public int arena_max_rank;
		public int arena_remaining_count;
		public int buy_arena_count;

		//---[END]---Add your code end
	}


	public partial class Player_Refresh_Ranking_Realtime_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Arena_List_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string rank;
			public int team_power;
			public Nickname nickname;
			public Leader_Unit leader_unit;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		public partial class Leader_Unit : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string unit_id;
			public int lv;
			public int star_lv;
			public int quality_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Shop_Info
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// shop_info is keyed by shop type ((int)SHOP_STORE_TYPE as text). Player_Refresh_Shop replies in the same shape.
		/// </summary>
		public Dict<Shop_Type> shop_info;

		//---[END]---Add your code end
	}


	public partial class Player_Shop_Info
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Shop_Type : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Item_List[] item_list;
			public int refresh_time;

			//---[END]---Add your code end
		}
		public partial class Item_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string item_id;
			public int item_count;
			public int item_stock;
			public int price;
			public int currency_type;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Stage
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// stage_data is keyed by area type ((int)AreaType as text); each stage keyed by stage id, in the order the stages open.
		/// </summary>
		public Dict<Stage_Data> stage_data;

		//---[END]---Add your code end
	}


	public partial class Player_Stage
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Stage_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Dict<Stage> stage;

			public partial class Stage : PlayerObj.Single_Stage_Data
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Stage_Charge_Sweep_Count
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int sweep_count;
		public int charge_sweep_count;

		//---[END]---Add your code end
	}



	public partial class Player_Stage_Support
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// support_data is keyed by the friend's uid.
		/// </summary>
		public Dict<Support_Data> support_data;

		//---[END]---Add your code end
	}


	public partial class Player_Stage_Support
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Support_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Nickname nickname;
			public bool is_friend;
			public int lv;
			public string leader_unit;
			public int unit_star_lv;
			public int unit_quality_lv;
			public int unit_power;
			public bool is_today_used;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Stage_Sweep
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// stage_loot holds one loot array per sweep.
		/// </summary>
		public Stage_Loot[][] stage_loot;
		public bool shop_mystic_is_active;

		//---[END]---Add your code end
	}


	public partial class Player_Stage_Sweep
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Stage_Loot : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			public string reward_id;
			public int quantity;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Stage_Treasure_Info
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public string[] treasure_data;

		//---[END]---Add your code end
	}



	public partial class Player_Stage_Victory
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public bool shop_mystic_is_active;

		//---[END]---Add your code end
	}



	public partial class Player_Unit
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// unit_data is keyed by unit id. equip_info has one row per equip type: [level, quality, star, exp].
		/// </summary>
		public Dict<Unit_Data> unit_data;

		//---[END]---Add your code end
	}


	public partial class Player_Unit
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Unit_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredInt lv;
			public ObscuredInt exp;
			public ObscuredInt quality_lv;
			public ObscuredInt star_lv;
			public ObscuredInt power;
			public int favorite_lv;
			public int favorite_exp;
			public ObscuredInt[] skill_info;
			public ObscuredInt[][] equip_info;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Unit_Intimacy_Batch_Up
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int favorite_lv;
		public int favorite_exp;

		//---[END]---Add your code end
	}



	public partial class Player_Unit_Intimacy_Up
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int favorite_lv;
		public int favorite_exp;

		//---[END]---Add your code end
	}



	public partial class Player_User_Info
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Userinfo_Data userinfo_data;

		//---[END]---Add your code end
	}


	public partial class Player_User_Info
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Userinfo_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Nickname nickname;
			public int level;
			public ObscuredString signature;
			public ObscuredString guild_name;
			public ObscuredString main_stage;
			public string leader_unit;
			public ObscuredInt leader_unit_lv;
			public ObscuredInt leader_unit_star_lv;
			public ObscuredInt leader_unit_quality_lv;
			public ObscuredInt[] unit_list;
			public int unit_total_power;
			public int rename_cost;
			public ObscuredString used_team_id;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_User_Teaminfo
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Teaminfo_Data[] teaminfo_data;

		//---[END]---Add your code end
	}


	public partial class Player_User_Teaminfo
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Teaminfo_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredString unit_id;
			public ObscuredInt lv;
			public ObscuredInt star_lv;
			public ObscuredInt quality_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Player_Vip_Status
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Vip_Status vip_status;

		//---[END]---Add your code end
	}


	public partial class Player_Vip_Status
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Vip_Status : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int buy_sp_count;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Server_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// Both tables are keyed by server number ("S1", ...); only the keys of server_last_login are read.
		/// </summary>
		public Dict<Server_List_Data> server_list_data;
		public Dict<Server_Last_Login> server_last_login;

		//---[END]---Add your code end
	}


	public partial class Server_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Server_List_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string server_name;
			public int server_status;
			public string desc_text_status;

			//---[END]---Add your code end
		}
		public partial class Server_Last_Login : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Story_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// The ids of the stories the player has seen (EventManager.LoadCheckPoint).
		/// </summary>
		public string[] story_list;

		//---[END]---Add your code end
	}



	public partial class System_Corps_Application_Query
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// corps_application_query is keyed by the applicant's uid.
		/// </summary>
		public Dict<WaitingList_Data> corps_application_query;

		//---[END]---Add your code end
	}


	public partial class System_Corps_Application_Query
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class WaitingList_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class System_Corps_Get_Message
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class System_Corps_Query
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Corps_Query_Data> corps_query_data;

		//---[END]---Add your code end
	}


	public partial class System_Corps_Query
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Corps_Query_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string corps_name;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class System_Corps_Query_Member
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// corps_member is keyed by the member's uid.
		/// </summary>
		public Dict<Corps_Member_Data> corps_member;

		//---[END]---Add your code end
	}


	public partial class System_Corps_Query_Member
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Corps_Member_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int id;
			public int position;
			public Nickname nickname;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class System_Get_Banner
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// banner_data is keyed by banner id, shown in the reply's order.
		/// </summary>
		public Dict<Banner_Data> banner_data;

		//---[END]---Add your code end
	}


	public partial class System_Get_Banner
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Banner_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string url;
			public int move;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class System_Get_Marquee
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Player_Marquee> player_marquee;
		public Dict<System_Marquee> system_marquee;

		//---[END]---Add your code end
	}


	public partial class System_Get_Marquee
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Player_Marquee : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Nickname nickname;
			public string str_id;
			public Dictionary<string, bool> param_list;

			//---[END]---Add your code end
		}
		public partial class System_Marquee : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string str_id;
			public int interval_sec;

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class System_Get_Setting
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class System_Receive_Systemreward
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		// No caller reads a field of this reply; the game uses only the request callback.

		//---[END]---Add your code end
	}



	public partial class Trans_Data
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		/// <summary>
		/// trans_data maps a text key ("016000005") to its text in the language the request named.
		/// </summary>
		public Dictionary<string, string> trans_data;

		//---[END]---Add your code end
	}



	/// <summary>
	/// The support unit of Player_Enter_Stage.support_unit_data, read by AIManager.GenerateSupport.
	/// </summary>
	public partial class Support_Unit_Data : ApiResponseData
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public ObscuredString unit_id;
		public ObscuredInt lv;
		public ObscuredInt star_lv;
		public ObscuredInt quality_lv;
		public ObscuredInt favorite_lv;
		public ObscuredInt[] skill_info;
		public ObscuredInt[][] equip_info;
		public Dictionary<ObscuredString, ObscuredFloat> addition_ability_info;

		//---[END]---Add your code end
	}

}

namespace APIClass.PlayerObj
{
	/// <summary>
	/// One stage of the player's stage table (Player_Stage.Stage_Data.Stage derives from it).
	/// </summary>
	public partial class Single_Stage_Data : ApiTemplate
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public bool is_finished;
		public bool sss_reward;
		public int sweep_count;
		public int charge_sweep_count;
		/// <summary>
		/// evaluate holds one entry per star condition (1 = met); score is the best score kept by the server.
		/// </summary>
		public int[] evaluate;
		public int score;

		//---[END]---Add your code end
	}
}
