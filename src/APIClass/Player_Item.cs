#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Item
	{
		/// <summary>
		/// Hook that builds a Player_Item from parsed JSON, given the parent instance and the raw
		/// data node.
		/// </summary>
		public delegate object OnCreate(Player_Item Parent, DynamicData JSONData);

		/// <summary>
		/// item_data maps item id to the count held.
		/// </summary>
		public Dictionary<string, int> item_data;
	}
}
