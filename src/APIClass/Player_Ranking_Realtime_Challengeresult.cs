/*
 * Reply to reporting an arena battle result, filled by
 * GameAPI.OnPlayer_Ranking_Realtime_Challengeresult: the player's arena rank and a list of
 * rewards, each a reward id, type and quantity.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Ranking_Realtime_Challengeresult
	{
		public delegate object OnCreate(Player_Ranking_Realtime_Challengeresult Parent, DynamicData JSONData);

		public int arena_rank;
		public Reward_List[] reward_list;

		public partial class Reward_List : ApiResponseData
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string reward_id;
			public int reward_type;
			public int quantity;

			//---[END]---Add your code end
		}
	}
}
