using static ElneRo.ApiGenerator;

namespace APIClass
{
	public partial class System_Corps_Get_Message
	{
		//---[START]---Add your code here

		/// <summary>
		/// The guild's messages, oldest first (Guild_JoinedView lists them).
		/// </summary>
		public Message_List[] message_list;

		public partial class Message_List : ApiResponseData
		{
			public System_Corps_Query_Member.Nickname nickname;
			public string message;
			public int send_at;
		}

		//---[END]---Add your code end
	}

	public partial class System_Corps_Application_Query
	{
		public partial class WaitingList_Data
		{
			//---[START]---Add your code here

			/// <summary>The applicant's name (Guild_JoinedView shows it).</summary>
			public System_Corps_Query_Member.Nickname nickname;

			//---[END]---Add your code end
		}
	}
}
