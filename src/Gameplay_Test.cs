/*
 * A startup script for the gameplay test scene. In Awake it enables logging, sets a 60 fps target,
 * configures the asset bundle source and version, and initializes SpriteManager. Ready then
 * records the start time and shows the Gameplay panel.
 */
using ElneRo;
using UnityEngine;

public class Gameplay_Test : MonoBehaviour {

    float m_LastUpdateShowTime;
    private int m_FrameUpdate;
    private float m_FPS;
    float m_UpdateShowDeltaTime = 0.01f;

    #region MonoBehaviour
    void Awake() {
        Debug.unityLogger.logEnabled = true;
        Application.targetFrameRate = 60;

        #region Asset Max Version
        AssetbundleLoader.setCDNUrl("http://cdn.example/");
        AssetbundleLoader.setDownloadAssetbundleVersion("27");
        #endregion

        // SpriteManager is initialized before Ready opens the Gameplay panel.
        MonoBehaviourSingleton<SpriteManager>.Instance.Init();
        Ready();
    }

    #endregion

    void Ready() {
        // The real-time clock is used, so the recorded time is unaffected by Time.timeScale.
        m_LastUpdateShowTime = Time.realtimeSinceStartup;
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Gameplay);
    }
}
