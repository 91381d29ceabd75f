/*
 * Describes the reply to the gold purchase query, filled by GameAPI.OnPlayer_Query_Buy_Gold: the
 * purchase count, VIP level and a first_buy_free flag held as an int.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Query_Buy_Gold
	{
		public delegate object OnCreate(Player_Query_Buy_Gold Parent, DynamicData JSONData);

		public Buy_Gold_Count buy_gold_count;

		public partial class Buy_Gold_Count : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int buy_gold_count;
			public int vip_level;
			public int first_buy_free;

			//---[END]---Add your code end
		}
	}
}
