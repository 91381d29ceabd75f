/*
 * Shows the opening video while common assets preload, then moves to the Title scene. Start
 * initializes the managers and asks GameAPI for the asset bundle version. If that succeeds, it
 * sets up the loader and starts two coroutines side by side. LoadResource queues BGM, background,
 * UI sounds and character Spine loads, then sets m_CanClick when Preload calls back. Video plays
 * the clip and loads Title when playback stops. If the request fails, a message with the
 * RestartGame type is shown and neither coroutine runs.
 */
using ElneRo;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;

public class Opening : MonoBehaviour
{
    public GameObject skip_Obj;
    RawImage rawImage;
    VideoPlayer player;
    /// <summary>
    /// False until the Preload callback runs; OnClick ignores clicks while it is false.
    /// </summary>
    bool m_CanClick;

    void Start()
    {
        MonoBehaviourSingleton<GameManager>.Instance.Initial();
        EventListener.Get(gameObject).onClick = OnClick;
        MonoBehaviourSingleton<SpriteManager>.Instance.Init();
        player = GetComponent<VideoPlayer>();
        rawImage = GetComponent<RawImage>();

        // The loader's CDN path and version must be set before LoadResource starts downloading, so
        // InitAssetBundleSettings runs ahead of both coroutines.
        MonoBehaviourSingleton<GameAPI>.Instance.Ab_Version((bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess)
            {
                InitAssetBundleSettings();
                StartCoroutine(LoadResource());
                StartCoroutine(Video());

            }
            else
            {
                // On this path the video never plays and skipping is never enabled, so the message
                // is the only way forward.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage("系統訊息","連線異常！\n請確認您的網路並重啟遊戲！",MessageType.RestartGame);
            }

        }, true, null);
    }



    void EnableSkip() { m_CanClick = true; }

    IEnumerator LoadResource()
    {
        // 取得ＡＢＬｉｓｔ後才能下載資源
        yield return new WaitUntil(() => { bool b = true; return AssetbundleLoader.getInstance.IsListDownloaded == b; });

        // 常用的UI音效載入
        // BGM
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("login_bgm_Loop");
        // Background
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("loading_bg");

        // UI音效
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_bb01");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_bi");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_bo");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_ca");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_cli");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_clo");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_con01");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_con02");

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_lv");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_re");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_su01");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound("sys_ui_su02");

        // 常用角色Spine
        string[] spinearray = new string[] {
            "105",
            "107",
            "108",
            "115",
            "117",
            "121",
            "125",
            "138",
            "147",
            "156",
            // 教程預載
            "132"
        };

        // Each id in spinearray is queued through the same call, including the one preloaded for
        // the tutorial.
        for (int i = 0; i < spinearray.Length; i++)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(spinearray[i]);
        }



        // Only this callback enables skipping; if the video ends first, Video loads Title anyway.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            EnableSkip();
        }, false);
    }

    IEnumerator Video()
    {
        // The texture is read only after isPrepared is true, and only then is it assigned to the
        // RawImage and played.
        player.Prepare();
        yield return new WaitUntil(() => player.isPrepared);
        rawImage.texture = player.texture;
        player.Play();
        // Met when the clip finishes or when OnClick calls Stop.
        yield return new WaitUntil(() => player != null && !player.isPlaying);
        SceneManager.LoadScene("Title");
    }
    void InitAssetBundleSettings()
    {
        // Uses the version from the Ab_Version response. It is stored back on GameAPI and passed
        // to the loader as a string.
        int version = MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version;
        MonoBehaviourSingleton<GameAPI>.Instance.SetAssetBundleVersion(version);

        AssetbundleLoader.setCDNUrl(CONST.CDN_DOWNLOAD_PATH);
        AssetbundleLoader.setDownloadAssetbundleVersion(version.ToString());


    }
    void OnClick(GameObject btn)
    {
        if (m_CanClick)
        {
            // Stops playback before switching scenes.
            player.Stop();
            SceneManager.LoadScene("Title");
        }
    }
}
