#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Me
	{
		/// <summary>
		/// Hook that builds a Player_Me from parsed JSON, given the parent instance and the raw
		/// data node.
		/// </summary>
		public delegate object OnCreate(Player_Me Parent, DynamicData JSONData);

		/// <summary>
		/// The currency fields carry the names of ENUM.Currency and the ap fields the keys of refresh_notification.ap_info: GameManager writes them by name.
		/// </summary>
		public User_Data user_data;

		public partial class User_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int level;
			public int exp;
			public int next_exp;
			public int gold;
			public int honor_gold;
			public int honor_silver;
			public int guild_gold;
			public int equip_frag_gold;
			public int friend_point;
			public int skill_point;
			public int skill_point_countdown;
			public int ap;
			public int ap_max;
			public int ap_countdown;
			public int ap_restore_sec;
			public int ap_surplus_timestamp;
			public int ap_full_timestamp;
			public int ap_full_remain;
			public int vip_level;
			public int vip_exp;
			public int leader_unit;
			public int nickname_free;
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
	}
}
