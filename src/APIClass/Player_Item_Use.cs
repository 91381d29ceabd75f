#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Item_Use
	{
		/// <summary>
		/// Hook that builds a Player_Item_Use from parsed JSON, given the parent instance and the
		/// raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Item_Use Parent, DynamicData JSONData);

		// No caller reads a field of this reply; the game uses only the request callback.
	}
}
