using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One enemy of the cave floor's first enemy group in Cave_Main's enemy list: its head and level.
/// </summary>
public class SimpleEnemy : MonoBehaviour
{
    public RawImage head_RawImage;
    public Text level_Text;

    public void SetEnemyInfo(string id, int lv)
    {
        AssetBundleManager.Instance.LoadCharacterHead(id, head_RawImage);
        level_Text.text = "Lv." + lv;
    }
}
