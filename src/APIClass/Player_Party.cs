#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Party
	{
		/// <summary>
		/// Hook that builds a Player_Party from parsed JSON, given the parent instance and the raw
		/// data node.
		/// </summary>
		public delegate object OnCreate(Player_Party Parent, DynamicData JSONData);

		/// <summary>
		/// party_data maps the party number ("1".."6") to its five unit ids (0 = empty slot).
		/// </summary>
		public Dictionary<string, int[]> party_data;
		public int use_party;
	}
}
