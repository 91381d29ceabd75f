#pragma warning disable 0219
#pragma warning disable 0168

using UnityEngine;
using ElneRo;
using Generator;
using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class Player_Get_Soul_List
	{
		/// <summary>
		/// Hook that builds a Player_Get_Soul_List from parsed JSON, given the parent instance and
		/// the raw data node.
		/// </summary>
		public delegate object OnCreate(Player_Get_Soul_List Parent, DynamicData JSONData);

		/// <summary>
		/// soul_data is keyed by the soul's own id; OnPlayer_Get_Soul_List copies the key into id.
		/// </summary>
		public Dict<Soul_Data> soul_data;
		public int soul_number;

		public partial class Soul_Data : ApiTemplate
		{
			//編輯請在上方特別註解中編輯
			//---[START]---Add your code here

			public string id;
			public string item_id;
			public int star;
			public int unit_id;
			public int space;

			//---[END]---Add your code end
		}
	}
}
