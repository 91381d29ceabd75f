using UnityEngine;
using UnityEngine.UI;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "RelationshipGradeUp" pop panel that Popup_Relationship opens after a gift raised the
	/// relationship into a new grade, with (unit id, grade, grade name, grade icon sprite, relationship
	/// level): the unit's name, the new grade's icon and name and the level; the close button shuts it.
	/// </summary>
	public class RelationshipGradeUp : GamePanel
	{
		public Text name_Text;
		public Image grade_Image;
		public Text grade_Text;
		public Text level_Text;
		public GameObject close_Btn;

		void Start()
		{
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			name_Text.text = DataManager.Instance.GetCharacterName(Utility.LoadString(_data[0]));
			grade_Text.text = Utility.LoadString(_data[2]);
			grade_Image.sprite = SpriteManager.Instance.LoadSprite(Utility.LoadString(_data[3]));
			level_Text.text = Utility.LoadString(_data[4]);
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.RelationshipGradeUp);
			}
		}
	}
}
