/*
 * Describes the reply to entering a stage, which GameAPI.OnPlayer_Enter_Stage fills from the
 * server's JSON: the stage's loot entries, each a reward id, type and quantity, plus support unit
 * data.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using CodeStage.AntiCheat.ObscuredTypes;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Enter_Stage
	{
		public delegate object OnCreate(Player_Enter_Stage Parent, DynamicData JSONData);

		public Stage_Loot[] stage_loot;
		public Support_Unit_Data support_unit_data;

		public partial class Stage_Loot : ApiResponseData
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
