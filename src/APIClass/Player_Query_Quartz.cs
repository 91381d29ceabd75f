/*
 * Reply to the quartz query, filled by GameAPI.OnPlayer_Query_Quartz as a single string-keyed map
 * of int values.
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
	public partial class Player_Query_Quartz
	{
		public delegate object OnCreate(Player_Query_Quartz Parent, DynamicData JSONData);

		public Dictionary<string, int> quartz_data;
	}
}
