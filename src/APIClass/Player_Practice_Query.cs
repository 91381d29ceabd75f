#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Practice_Query
	{
		/// <summary>
		/// Hook that builds a Player_Practice_Query from parsed JSON, given the parent instance and
		/// the raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Practice_Query Parent, DynamicData JSONData);

		/// <summary>
		/// practice_data maps unit id to practice type to level.
		/// </summary>
		public Dictionary<string, Dictionary<string, int>> practice_data;
	}
}
