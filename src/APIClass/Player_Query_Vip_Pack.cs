#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Query_Vip_Pack
	{
		/// <summary>
		/// Hook that builds a Player_Query_Vip_Pack from parsed JSON, given the parent instance and
		/// the raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Query_Vip_Pack Parent, DynamicData JSONData);

		/// <summary>
		/// query_vip_pack maps a VIP level to whether its pack was bought.
		/// </summary>
		public Dictionary<string, bool> query_vip_pack;
	}
}
