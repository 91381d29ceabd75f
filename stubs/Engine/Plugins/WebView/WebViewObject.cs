// Stand-in for gree's unity-webview WebViewObject (global namespace, 2018 API): no browser; it records the
// URL it was asked to load and whether it is shown.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    Callback onJS, onError, onLoaded, onStarted, onHooked;
    bool visibility;

    /// <summary>The last URL passed to LoadURL (stand-in only).</summary>
    public string Url { get; private set; }
    public bool IsInitialized { get; private set; }

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null,
        bool enableWKWebView = false, Callback started = null, Callback hooked = null)
    {
        onJS = cb;
        onError = err;
        onLoaded = ld;
        onStarted = started;
        onHooked = hooked;
        IsInitialized = true;
    }

    public void LoadURL(string url)
    {
        if (string.IsNullOrEmpty(url)) return;
        Url = url;
    }

    public void SetVisibility(bool v) { visibility = v; }

    public bool GetVisibility() { return visibility; }
}
