/*
 * Draws a unit's head, level text, star string and quality frame, skipping each part whose
 * reference is null. Every SetInfo overload and ClearUnitData end in Show, which stores the id in
 * m_ID, or empty for "0" or an empty id, and hides the head when it is empty; a tap hands m_ID and
 * this object to onClick.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character icon: head, level, stars and quality frame. SetInfo(id) shows the player's own unit;
/// an empty id (or "0") clears the frame. A tap reports the shown id.
/// </summary>
public class CharacterFrame : MonoBehaviour
{
    public delegate void OnClickDelegate(string id, GameObject obj);

    public RawImage head_RawImage;
    public Text level_Text;
    public Text star_Text;
    public Image frame_Image;

    public OnClickDelegate onClick;

    protected string m_ID = string.Empty;

    public string ID { get { return m_ID; } }

    protected virtual void Awake()
    {
        EventListener.Get(gameObject).onClick = OnClickFunction;
    }

    public void SetInfo(string id)
    {
        // With no unit found the frame still keeps the id and loads its head and frame, but shows
        // no level or stars.
        var unit = Utility.StringCheck(id) && id != "0" ? DataManager.Instance.GetUnitData(id) : null;
        if (unit == null)
        {
            Show(id, 0, 0, 0);
            return;
        }
        SetInfo(id, unit.lv, unit.star_lv, unit.quality_lv);
    }

    public void SetInfo(string id, int lv)
    {
        Show(id, lv, 0, 0);
    }

    public void SetInfo(string id, int lv, int star, int quality)
    {
        Show(id, lv, star, quality);
    }

    public void ClearUnitData()
    {
        Show(string.Empty, 0, 0, 0);
    }

    protected virtual void Show(string id, int lv, int star, int quality)
    {
        m_ID = Utility.StringCheck(id) && id != "0" ? id : string.Empty;
        bool has = Utility.StringCheck(m_ID);
        if (head_RawImage != null)
        {
            head_RawImage.gameObject.SetActive(has);
            if (has) AssetBundleManager.Instance.LoadCharacterHead(m_ID, head_RawImage);
        }
        if (level_Text != null) level_Text.text = has && lv > 0 ? "Lv." + lv : string.Empty;
        // Star 3 gives "***"; zero or less gives an empty string.
        if (star_Text != null) star_Text.text = has && star > 0 ? new string('*', star) : string.Empty;
        // With no id the frame sprite is left as it was.
        if (frame_Image != null && has) frame_Image.sprite = SpriteManager.Instance.GetTalentImage(m_ID);
    }

    private void OnClickFunction(GameObject obj)
    {
        if (onClick != null) onClick(m_ID, gameObject);
    }
}
