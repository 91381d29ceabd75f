/*
 * Startup entry point: registers the GameManager scene listener, then shows the Title panel.
 */
using ElneRo;
using UnityEngine; 


public class StartUp : MonoBehaviour
{
    void Start()
    {
        MonoBehaviourSingleton<GameManager>   .Instance.RegisterSceneListener();

        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Title); 
    }
}
