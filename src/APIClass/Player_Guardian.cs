#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Guardian
	{
		/// <summary>
		/// Hook that builds a Player_Guardian from parsed JSON, given the parent instance and the
		/// raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Guardian Parent, DynamicData JSONData);

		/// <summary>
		/// guardian_data is keyed by guardian id; guardian_using is 1 for the guardian in use.
		/// </summary>
		public Dict<Guardian_Data> guardian_data;

		public partial class Guardian_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public int lv;
			public int guardian_using;

			//---[END]---Add your code end
		}
	}
}
