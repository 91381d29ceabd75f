#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Ranking_Realtime_Dojo
	{
		/// <summary>
		/// Hook that builds a Player_Ranking_Realtime_Dojo from parsed JSON, given the parent
		/// instance and the raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Ranking_Realtime_Dojo Parent, DynamicData JSONData);

		public List<Dojo_List_Data> dojo_list_data;

		public partial class Dojo_List_Data : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string uid;
			public Nickname nickname;
			public int team_power;
			public int rank;
			public Leader_Unit leader_unit;
			public int battle_result;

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

			//---[END]---Add your code end
		}
	}
}
