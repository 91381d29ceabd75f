using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor-test popup's guardian page: the guardian the test player uses, from the Player_Guardian reply
/// that the editor login fetches.
/// </summary>
public class EditorTest_Guardian : MonoBehaviour
{
    public Text info_Text;

    public void SetInfo()
    {
        APIClass.Player_Guardian guardian = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian();
        info_Text.text = string.Empty;
        if (guardian == null || guardian.guardian_data == null)
            return;
        foreach (string key in guardian.guardian_data.data_Dict.Keys)
        {
            if (guardian.guardian_data.GetData(key).guardian_using == 1)
                info_Text.text = key + " Lv." + guardian.guardian_data.GetData(key).lv;
        }
    }
}
