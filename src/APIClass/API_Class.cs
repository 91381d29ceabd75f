using ElneRo;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
	public partial class Ab_Version
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int ab_version;

		//---[END]---Add your code end
	}



	public partial class Cave_Current
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int today_floor;
		/// <summary>
		/// Cave floor state for today. The counts are what remains today, and max_floor is kept
		/// apart from today_floor.
		/// </summary>
		public int today_last_fight_count;
		public int today_last_reset_count;
		public bool is_can_buy_reset_count;
		public int today_vip_buy_reset_count;
		public int max_floor;
		/// <summary>
		/// buff_list maps string keys to integer counts. enemy_list uses the library's Dict wrapper
		/// of Enemy_List entries rather than a plain Dictionary.
		/// </summary>
		public Dictionary<string, int> buff_list;
		public Dict<Enemy_List> enemy_list;

		//---[END]---Add your code end
	}


	public partial class Cave_Current
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Enemy_List : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int last_fight_count;
			/// <summary>
			/// expired_at is an int like the other time fields in these replies.
			/// </summary>
			public int expired_at;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Cave_Fight_End
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dictionary<string, int> get_buff_list;

		//---[END]---Add your code end
	}



	public partial class Cave_Fight_Start
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Reward_Data[] cave_loot;
		/// <summary>
		/// Both loot arrays use the Reward_Data type nested in this class. Each reply class
		/// declares its own Reward_Data, so they are separate types even when their fields match.
		/// </summary>
		public Reward_Data[] cave_special_loot;

		//---[END]---Add your code end
	}


	public partial class Cave_Fight_Start
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Reward_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// reward_id is a string while reward_type, quantity and reward_lv are ints. Callers
			/// convert these four fields into an ItemInfo.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Cave_Special_Fight_Start
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Reward_Data[] cave_loot;
		/// <summary>
		/// Same layout as Cave_Fight_Start, but this Reward_Data is a different nested type and
		/// cannot be assigned across.
		/// </summary>
		public Reward_Data[] cave_special_loot;

		//---[END]---Add your code end
	}


	public partial class Cave_Special_Fight_Start
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Reward_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Cave_Sweep
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Receive_Data> receive_list;

		//---[END]---Add your code end
	}


	public partial class Cave_Sweep
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public Reward_Data[] reward_list;

			//---[END]---Add your code end
		}
		public partial class Reward_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Same reward fields, nested under Cave_Sweep.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Dungeon_Fight_Start
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Reward_Data[] dungeon_loot;

		//---[END]---Add your code end
	}


	public partial class Dungeon_Fight_Start
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Reward_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Dungeon reward entries include reward_lv, like the cave ones.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Dungeon_Fight_Victory
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Reward_Data[] bonus_loot;

		//---[END]---Add your code end
	}


	public partial class Dungeon_Fight_Victory
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Reward_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// This Reward_Data has no reward_lv field, so code that builds an ItemInfo from it
			/// must supply the level some other way.
			/// </summary>
			public string reward_id;
			public int quantity;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Dungeon_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public ObscuredInt today_last_fight_count;
		/// <summary>
		/// The fight count uses ObscuredInt from the Anti-Cheat Toolkit, which keeps the value
		/// encrypted in memory. Read it through its implicit conversion to int.
		/// </summary>
		public Dict<DungeonList_Data> stage_list;

		//---[END]---Add your code end
	}

	public partial class Dungeon_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class DungeonList_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public ObscuredString stage_id;
			public ObscuredString enemy_group;
			public ObscuredString boss_tag_img;
			public ObscuredInt got_star;
			public ObscuredInt state;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Dungeon_Sweep
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dungeon_Fight_Data[] dungeon_loot;
		/// <summary>
		/// Sweep returns regular loot and bonus loot as two separately nested types with the same
		/// three fields and no level field.
		/// </summary>
		public Bonus_Loot_Data[] bonus_loot;

		//---[END]---Add your code end
	}


	public partial class Dungeon_Sweep
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Dungeon_Fight_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// No reward_lv here, unlike Dungeon_Fight_Start.
			/// </summary>
			public string reward_id;
			public int quantity;

			//---[END]---Add your code end
		}
		public partial class Bonus_Loot_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Same three fields as Dungeon_Fight_Data, but a distinct type.
			/// </summary>
			public string reward_id;
			public int quantity;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Check_Activity_Event
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public bool is_display;

		//---[END]---Add your code end
	}



	public partial class Event_Dau_Reclaim
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Dau_Reclaim
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Reclaim rewards include a level.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Dau_Sign_In
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Dau_Sign_In
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Sign-in rewards have the same shape as the reclaim rewards but are a distinct nested
			/// type.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Exchange_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Exchange_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Exchange receive entries have no reward_lv.
			/// </summary>
			public string reward_id;
			public int quantity;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_First_Reward_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int received_status;
		/// <summary>
		/// received_status sits at the top level. Each activity entry also carries its own
		/// receiving_status.
		/// </summary>
		public int activity_id;
		public Dict<First_Activity_Data> first_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_First_Reward_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class First_Activity_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public int buy_quartz;
			public int receiving_status;
			/// <summary>
			/// text is a string-to-string map. The transaction variant below has no text field.
			/// </summary>
			public Dictionary<string, string> text;
			public Reward_List[] reward_list;

			//---[END]---Add your code end
		}
		public partial class First_Activity_Data : ApiTemplate
		{
			//---[START]---Add your code here
			public partial class Reward_List : ApiResponseData
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int reward_type;
				/// <summary>
				/// Reward entries nested two levels deep, under First_Activity_Data.
				/// </summary>
				public string reward_id;
				public int quantity;
				public int reward_lv;

				//---[END]---Add your code end
			}
			//---[END]---Add your code end

		}
		//---[END]---Add your code end

	}



	public partial class Event_First_Transaction
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int received_status;
		public int activity_id;
		/// <summary>
		/// Same shape as Event_First_Reward_List plus img_url, minus the per-entry text.
		/// </summary>
		public string img_url;
		public Dict<First_Activity_Data> first_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_First_Transaction
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class First_Activity_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public int buy_quartz;
			public int receiving_status;
			public Reward_List[] reward_list;

			//---[END]---Add your code end
		}
		public partial class First_Activity_Data : ApiTemplate
		{
			//---[START]---Add your code here
			public partial class Reward_List : ApiResponseData
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int reward_type;
				/// <summary>
				/// A separate nested Reward_List, distinct from the one in Event_First_Reward_List.
				/// </summary>
				public string reward_id;
				public int quantity;
				public int reward_lv;

				//---[END]---Add your code end
			}
			//---[END]---Add your code end

		}
		//---[END]---Add your code end

	}



	public partial class Event_First_Transaction_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_First_Transaction_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Reward entries granted when the first-transaction reward is received.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Activity_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Activity_Data> activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Activity_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Activity_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int activity_type;
			public string activity_name;
			/// <summary>
			/// activity_id is a string array, so one activity type can list several ids.
			/// </summary>
			public string[] activity_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Cost_Reward_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Single_Cost_Activity_Data single_cost_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Cost_Reward_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Single_Cost_Activity_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int activity_end_at;
			/// <summary>
			/// activity_end_at is an int like the other end times in these replies.
			/// </summary>
			public string activity_img_url;
			public Dictionary<string, string> activity_text;
			public Dict<Activity_Reward_List> activity_reward_list;

			//---[END]---Add your code end
		}
		public partial class Single_Cost_Activity_Data : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Activity_Reward_List : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public string name;
				/// <summary>
				/// Each tier has a name, an amount and its own receiving_status.
				/// </summary>
				public int amount;
				public int receiving_status;
				public Reward_List[] reward_list;

				//---[END]---Add your code end
			}
			public partial class Activity_Reward_List : ApiTemplate
			{
				//---[START]---Add your code here
				public partial class Reward_List : ApiResponseData
				{
					//編輯請在上方特別註解中編輯
					//---[START]---Add your code here

					public int reward_type;
					/// <summary>
					/// Reward entries for one single-cost tier.
					/// </summary>
					public string reward_id;
					public int quantity;
					public int reward_lv;

					//---[END]---Add your code end
				}
				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Dau_Reward_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dau_Activity_Data dau_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Dau_Reward_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Dau_Activity_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string activity_img_url;
			public string activity_name;
			public Dictionary<string, string> activity_text;
			/// <summary>
			/// buy_reclaim_count sits on the activity as a whole, not on each tier.
			/// </summary>
			public int buy_reclaim_count;
			public Dict<Activity_Reward_List> activity_reward_list;
			public int activity_end_at;

			//---[END]---Add your code end
		}
		public partial class Dau_Activity_Data : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Activity_Reward_List : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int vip_lv;
				/// <summary>
				/// Tiers are distinguished by vip_lv, and each has its own receiving_status.
				/// </summary>
				public int receiving_status;
				public Reward_List[] reward_list;

				//---[END]---Add your code end
			}
			public partial class Activity_Reward_List : ApiTemplate
			{
				//---[START]---Add your code here
				public partial class Reward_List : ApiResponseData
				{
					//編輯請在上方特別註解中編輯
					//---[START]---Add your code here

					public int reward_type;
					public string reward_id;
					public int quantity;
					public int reward_lv;
					/// <summary>
					/// reward_sp appears only in this reward type, the IAP rewards and the
					/// turntable rewards.
					/// </summary>
					public bool reward_sp;

					//---[END]---Add your code end
				}
				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Exchange_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Exchange_Activity_Data exchange_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Exchange_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Exchange_Activity_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string activity_img_url;
			public Dictionary<string, string> activity_text;
			public Dict<Activity_Reward_List> activity_reward_list;
			public int activity_end_at;

			//---[END]---Add your code end
		}
		public partial class Exchange_Activity_Data : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Activity_Reward_List : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int limit_lv;
				/// <summary>
				/// limited_count and buy_count are both per exchange entry. original_reward_list
				/// and exchange_reward_list share one Reward_List type.
				/// </summary>
				public int limited_count;
				public int buy_count;
				public Reward_List[] original_reward_list;
				public Reward_List[] exchange_reward_list;

				//---[END]---Add your code end
			}
			public partial class Activity_Reward_List : ApiTemplate
			{
				//---[START]---Add your code here
				public partial class Reward_List : ApiResponseData
				{
					//編輯請在上方特別註解中編輯
					//---[START]---Add your code here

					public Reward reward;
					/// <summary>
					/// Each Reward_List wraps a nested Reward plus vip_lv and vip_add, one level
					/// deeper than the other reward shapes.
					/// </summary>
					public int vip_lv;
					public int vip_add;

					//---[END]---Add your code end
				}
				public partial class Reward_List : ApiResponseData
				{
					//---[START]---Add your code here
					public partial class Reward : ApiResponseData
					{
						//編輯請在上方特別註解中編輯
						//---[START]---Add your code here

						public int reward_type;
						/// <summary>
						/// The innermost reward fields, reached through Reward_List.reward.
						/// </summary>
						public string reward_id;
						public int quantity;
						public int reward_lv;

						//---[END]---Add your code end
					}
					//---[END]---Add your code end
				}
				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Grand_Total_Comsume_Reward_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Grand_Total_Comsume_Activity_Data grand_total_comsume_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Grand_Total_Comsume_Reward_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Grand_Total_Comsume_Activity_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int activity_end_at;
			public string activity_img_url;
			/// <summary>
			/// Keep the spelling "comsume" as it stands. Renaming it changes the member name that
			/// other code uses.
			/// </summary>
			public int sum_comsume_quantity;
			public Dictionary<string, string> activity_text;
			public Dict<Activity_Reward_List> activity_reward_list;

			//---[END]---Add your code end
		}
		public partial class Grand_Total_Comsume_Activity_Data : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Activity_Reward_List : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public string name;
				/// <summary>
				/// Tier name, amount and receiving_status, the same shape as the single-cost tiers.
				/// </summary>
				public int amount;
				public int receiving_status;
				public Reward_List[] reward_list;

				//---[END]---Add your code end
			}
			public partial class Activity_Reward_List : ApiTemplate
			{
				//---[START]---Add your code here
				public partial class Reward_List : ApiResponseData
				{
					//編輯請在上方特別註解中編輯
					//---[START]---Add your code here

					public int reward_type;
					/// <summary>
					/// Reward entries for one consume tier.
					/// </summary>
					public string reward_id;
					public int quantity;
					public int reward_lv;

					//---[END]---Add your code end
				}
				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Grand_Total_Cost_Reward_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Grand_Total_Cost_Activity_Data grand_total_cost_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Grand_Total_Cost_Reward_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Grand_Total_Cost_Activity_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int activity_end_at;
			public string activity_img_url;
			/// <summary>
			/// sum_cost_quantity is the cost counterpart of sum_comsume_quantity.
			/// </summary>
			public int sum_cost_quantity;
			public Dictionary<string, string> activity_text;
			public Dict<Activity_Reward_List> activity_reward_list;

			//---[END]---Add your code end
		}
		public partial class Grand_Total_Cost_Activity_Data : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Activity_Reward_List : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public string name;
				/// <summary>
				/// Same tier shape as the consume list, declared separately.
				/// </summary>
				public int amount;
				public int receiving_status;
				public Reward_List[] reward_list;

				//---[END]---Add your code end
			}
			public partial class Activity_Reward_List : ApiTemplate
			{
				//---[START]---Add your code here
				public partial class Reward_List : ApiResponseData
				{
					//編輯請在上方特別註解中編輯
					//---[START]---Add your code here

					public int reward_type;
					/// <summary>
					/// Reward entries for one cost tier.
					/// </summary>
					public string reward_id;
					public int quantity;
					public int reward_lv;

					//---[END]---Add your code end
				}
				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Iap_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public bool is_activity;
		/// <summary>
		/// Here activity_text is a single string, not the string map used elsewhere.
		/// </summary>
		public string activity_text;
		public Dict<Iap_Activity_Data> iap_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Iap_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Iap_Activity_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int activity_id;
			public int activity_end_at;
			public int limited_count;
			/// <summary>
			/// limited_count and remaining_count are both sent. original_amount and amount are both
			/// ints.
			/// </summary>
			public int remaining_count;
			public int sale_type;
			public string activity_name;
			public string activity_img_url;
			public string activity_small_img_url;
			public int original_amount;
			public int amount;
			/// <summary>
			/// product_id and id are separate string fields alongside the int activity_id.
			/// </summary>
			public string product_id;
			public Reward_List[] reward_list;
			public string id;

			//---[END]---Add your code end
		}
		public partial class Iap_Activity_Data : ApiTemplate
		{
			//---[START]---Add your code here
			public partial class Reward_List : ApiResponseData
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int reward_type;
				/// <summary>
				/// IAP rewards carry reward_sp like the daily-active and turntable rewards.
				/// </summary>
				public string reward_id;
				public int quantity;
				public int reward_lv;
				public bool reward_sp;

				//---[END]---Add your code end
			}
			//---[END]---Add your code end

		}
		//---[END]---Add your code end

	}



	public partial class Event_Get_Shop_Sale_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Shop_Activity_Data shop_activity_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Shop_Sale_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Shop_Activity_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int activity_end_at;
			public string activity_img_url;
			public Dictionary<string, string> activity_text;
			public Dict<Activity_Reward_List> activity_reward_list;

			//---[END]---Add your code end
		}
		public partial class Shop_Activity_Data : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Activity_Reward_List : ApiTemplate
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public int limited_count;
				/// <summary>
				/// Per-offer limit, bought count and both prices.
				/// </summary>
				public int buy_count;
				public string name;
				public int original_amount;
				public int amount;
				public Reward_List[] reward_list;

				//---[END]---Add your code end
			}
			public partial class Activity_Reward_List : ApiTemplate
			{
				//---[START]---Add your code here
				public partial class Reward_List : ApiResponseData
				{
					//編輯請在上方特別註解中編輯
					//---[START]---Add your code here

					public int reward_type;
					/// <summary>
					/// Reward entries for one shop sale offer.
					/// </summary>
					public string reward_id;
					public int quantity;
					public int reward_lv;

					//---[END]---Add your code end
				}
				//---[END]---Add your code end
			}
			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Sign_In_Form
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Daily_Reward_Data daily_reward_data;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Sign_In_Form
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Daily_Reward_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int now_day;
			/// <summary>
			/// Keep the spelling of buy_sign_in_conut as it stands, for the same reason as the
			/// other field names.
			/// </summary>
			public int month_sign_in_count;
			public bool today_sign_in;
			public int buy_sign_in_conut;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Sign_In_Reward
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List receive_list;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Sign_In_Reward
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Unlike the other receive replies, receive_list here is one object, not an array.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Turntable_Data
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dictionary<string, string> activity_text;
		public int activity_end_at;
		public int need_quartz;
		public Reward_List[] reward_list;
		/// <summary>
		/// frequency is an int array sent next to reward_list. Nothing in these classes ties the
		/// two arrays by index.
		/// </summary>
		public int[] frequency;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Turntable_Data
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Reward_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Turntable rewards include reward_sp.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;
			public bool reward_sp;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Get_Turntable_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int cumulative_qty;
		public Dict<Activity_Reward_List_Data> activity_reward_list;

		//---[END]---Add your code end
	}

	public partial class Event_Get_Turntable_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Activity_Reward_List_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int need_extraction_qty;
			public int receiving_status;
			public Reward_List_Data[] reward_list;

			//---[END]---Add your code end
		}
		public partial class Reward_List_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Reward_List_Data is declared beside Activity_Reward_List_Data, not inside it.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Grand_Total_Comsume_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Grand_Total_Comsume_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Rewards granted on receiving a consume tier.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Grand_Total_Cost_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Grand_Total_Cost_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Rewards granted on receiving a cost tier.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_List_Of_Awards
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Awards_List[] awards_list;

		//---[END]---Add your code end
	}

	public partial class Event_List_Of_Awards
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Awards_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string server_number;
			/// <summary>
			/// server_number is a string.
			/// </summary>
			public Nickname nickname;

			//---[END]---Add your code end
		}
		public partial class Awards_List : ApiResponseData
		{
			//---[START]---Add your code here
			public partial class Nickname : ApiResponseData
			{
				//編輯請在上方特別註解中編輯
				//---[START]---Add your code here

				public bool is_default;
				public string str;
				/// <summary>
				/// This Nickname has an int sn_id, while the friend replies use a string sn_id. The
				/// two types are not interchangeable.
				/// </summary>
				public int sn_id;

				//---[END]---Add your code end
			}
			//---[END]---Add your code end

		}
		//---[END]---Add your code end

	}



	public partial class Event_Shop_Sale_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Shop_Sale_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Rewards granted on receiving a shop sale offer.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Single_Cost_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Single_Cost_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Rewards granted on receiving a single-cost tier.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Turntable_List_Receive
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List_Data[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Event_Turntable_List_Receive
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Rewards granted on receiving a turntable milestone.
			/// </summary>
			public string reward_id;
			public int quantity;
			public int reward_lv;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Event_Turntable_Lottery
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public int[] lottery_list;

		//---[END]---Add your code end
	}



	public partial class Explore_Explore_Receive_Award
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Receive_List[] receive_list;

		//---[END]---Add your code end
	}


	public partial class Explore_Explore_Receive_Award
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Receive_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int reward_type;
			/// <summary>
			/// Exploration rewards have no reward_lv.
			/// </summary>
			public string reward_id;
			public int quantity;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Explore_Get_Explore_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Explore_Data> explore_data;
		/// <summary>
		/// unit_id_list appears both at the top level and on each Explore_Data entry.
		/// </summary>
		public string[] unit_id_list;

		//---[END]---Add your code end
	}

	public partial class Explore_Get_Explore_List
	{
		//編輯請在下方Add your code here

		//---[START]---Add your code here
		public partial class Explore_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int map_unlock;
			public int map_lv;
			public int difficulty_type;
			/// <summary>
			/// end_at is an int like the other time fields.
			/// </summary>
			public int end_at;
			public string[] unit_id_list;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end
	}



	public partial class Friend_Agree
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Friend_List_Data> friend_list_data;
		/// <summary>
		/// Friend_Agree returns the updated friend list together with today's gift and receive
		/// limits and counts.
		/// </summary>
		public bool is_gift_max_today;
		public bool is_receive_max_today;
		public int gift_last_count_today;
		public int receive_last_count_today;
		public int friend_max_count;
		public int friend_count;

		//---[END]---Add your code end
	}

	public partial class Friend_Agree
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
			/// <summary>
			/// last_login is an int like the other time fields.
			/// </summary>
			public int last_login;
			public bool is_can_ap_gift_today;
			public bool is_can_ap_receive_today;
			/// <summary>
			/// Leader unit fields appear here and in Friend_Agree_List, but not in
			/// Friend_Agree_All.
			/// </summary>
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
			/// <summary>
			/// sn_id is a string here, unlike in Event_List_Of_Awards.
			/// </summary>
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Friend_Agree_All
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Friend_List_Data> friend_list_data;
		/// <summary>
		/// Same top-level fields as Friend_Agree, but its Friend_List_Data has no leader unit
		/// fields.
		/// </summary>
		public bool is_gift_max_today;
		public bool is_receive_max_today;
		public int gift_last_count_today;
		public int receive_last_count_today;
		public int friend_max_count;
		public int friend_count;

		//---[END]---Add your code end
	}

	public partial class Friend_Agree_All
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

			//---[END]---Add your code end
		}
		public partial class Nickname : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public bool is_default;
			public string str;
			/// <summary>
			/// A separate Nickname type, with the same fields as the one in Friend_Agree.
			/// </summary>
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Friend_Agree_List
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public Dict<Friend_List_Data> friend_list_data;

		//---[END]---Add your code end
	}

	public partial class Friend_Agree_List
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
			/// <summary>
			/// is_new appears only in this friend entry type. It has no gift or receive flags.
			/// </summary>
			public bool is_new;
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
			/// <summary>
			/// A separate Nickname type with a string sn_id.
			/// </summary>
			public string sn_id;

			//---[END]---Add your code end
		}
		//---[END]---Add your code end

	}



	public partial class Friend_Giftap_All
	{
		//編輯請在上方特別註解中編輯
		//---[START]---Add your code here

		public string[] success_uid_list;

		//---[END]---Add your code end
	}

}
