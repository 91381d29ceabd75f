/*
 * Holds the quartz purchase result reply that GameAPI.OnPlayer_Buy_Quartz_Result fills from the
 * server's JSON.
 */
#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Buy_Quartz_Result
	{
		public delegate object OnCreate(Player_Buy_Quartz_Result Parent, DynamicData JSONData);

		public bool is_first_topup;
	}
}
