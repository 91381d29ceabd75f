/*
 * Reply to buying an arena challenge, filled by GameAPI.OnPlayer_Ranking_Realtime_Challengebuy
 * with the remaining and bought challenge counts.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Ranking_Realtime_Challengebuy
	{
		public delegate object OnCreate(Player_Ranking_Realtime_Challengebuy Parent, DynamicData JSONData);

		public int arena_remaining_count;
		public int buy_arena_count;
	}
}
