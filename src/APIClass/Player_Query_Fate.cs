/*
 * Reply to the per-unit fate query, filled by GameAPI.OnPlayer_Query_Fate: a Dict of fate entries,
 * each with a type, property, float value and a string-to-int fate_list.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Query_Fate
	{
		public delegate object OnCreate(Player_Query_Fate Parent, DynamicData JSONData);

		public Dict<Fate_Data> fate_data;

		public partial class Fate_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string type;
			public int property;
			public float prop_value;
			public Dictionary<string, int> fate_list;

			//---[END]---Add your code end
		}
	}
}
