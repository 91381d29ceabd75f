/*
 * Fills one stat row with a before value, an after value and an arrow. Colours and sprites depend
 * on how the two values compare. Reset clears only the two sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class PlusvalueControl : MonoBehaviour, IReset {
    /// <summary>
    /// 要將after打開的話全部打開
    /// </summary>
    public GameObject after_Obj;
    /// <summary>
    /// 數值類型icon
    /// </summary>
    public Image typeIcon_Image;
    /// <summary>
    /// 數值類型文字
    /// </summary>
    public Text title_Text;
    /// <summary>
    /// 改變前數值
    /// </summary>
    public Text beforeValue_Text;
    /// <summary>
    /// 改變後數值
    /// </summary>
    public Text afterValue_Text;
    /// <summary>
    /// 數值改變箭頭
    /// </summary>
    public Image arrow_Image;

    private Color originColor = new Color(0.9607843f, 1f, 0.5803922f);
    private Color plusColor = new Color(0.6509804f, 1f, 0.3921569f);
    private Color minusColor = new Color(1f, 0.1882353f, 0f);
    public const string GREENARROW = "member_icon_updatearrow";
	public const string REDARROW = "member_icon_declinearrow";

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    #region IReset implementation
    public void Reset() {
        typeIcon_Image.sprite = null;
        arrow_Image.sprite = null;
    }
    #endregion

    /// <summary>
    /// 設定數據
    /// </summary>
    public void SetPlusValue(int type, float before , float after, bool isNew, bool compare) {
        // The icon sprite name ends in the type number, so type 3 loads
        // "member_icon_fightingValue_3".
        typeIcon_Image.sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_"+ type);
        // The before colour is reset on each call, so a row reused from an earlier call does not
        // keep plusColor.
        beforeValue_Text.color = originColor;
        title_Text.text = DataManager.Instance.GetValueTypeString(type);
        beforeValue_Text.text = "+" + DataManager.Instance.GetValueString(type, before);
        afterValue_Text.text = "+" + DataManager.Instance.GetValueString(type, after);
        if (isNew && compare) {
            beforeValue_Text.color = plusColor;
        }
        // The after group hides only when the stat is new and its after value is 0.
        if (after == 0 && isNew) {  
            after_Obj.SetActive(false);
        }
        else {
            after_Obj.SetActive(true);
        }
        // Only a strict rise gets the green arrow. Equal values, such as 5 and 5, get the red
        // arrow and minusColor.
        if (after > before) {
			arrow_Image.sprite = SpriteManager.Instance.LoadSprite(GREENARROW);
			afterValue_Text.color = plusColor;
        } else {
			arrow_Image.sprite = SpriteManager.Instance.LoadSprite(REDARROW);
			afterValue_Text.color = minusColor;
        }
    }
}
