#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;

namespace APIClass
{
	public partial class Player_Enter_Stage
	{
		/// <summary>
		/// Hook that builds a Player_Enter_Stage from parsed JSON, given the parent instance and
		/// the raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Enter_Stage Parent, DynamicData JSONData);
	}
}
