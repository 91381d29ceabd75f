#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Ranking_List
	{
		/// <summary>
		/// Hook that builds a Player_Ranking_List from parsed JSON, given the parent instance and
		/// the raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Ranking_List Parent, DynamicData JSONData);

		// No caller reads a field of this reply; the game uses only the request callback.
	}
}
