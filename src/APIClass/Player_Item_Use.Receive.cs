namespace APIClass
{
	/// <summary>
	/// What an item use gave, read by the ItemInfo pop panel (the reply's receive_list).
	/// </summary>
	public partial class Player_Item_Use
	{
		public Receive_List[] receive_list;

		public class Receive_List
		{
			public string reward_id;
			public int reward_type;
			public int quantity;
		}
	}
}
