/*
 * Describes the reply to the AP purchase query, filled by GameAPI.OnPlayer_Query_Buy_Ap: a nested
 * object carrying the purchase count and the player's VIP level.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Query_Buy_Ap
	{
		public delegate object OnCreate(Player_Query_Buy_Ap Parent, DynamicData JSONData);

		public Buy_Ap_Count buy_ap_count;

		public partial class Buy_Ap_Count : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int buy_ap_count;
			public int vip_level;

			//---[END]---Add your code end
		}
	}
}
