using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// Downloads banner pictures from a URL and shows them as sprites.
/// </summary>
public class DownloadManager : MonoBehaviourSingleton<DownloadManager>
{
    /// <summary>
    /// Puts the picture at url on target, then calls onDone. With a cache, a url already in it is
    /// used without a download, and a downloaded sprite is stored in it.
    /// </summary>
    public void DownloadPictureAsSpriteFromUrl(string url, Image target, UnityAction onDone = null, Dictionary<string, Sprite> cache = null)
    {
        Sprite sprite;
        if (cache != null && cache.TryGetValue(url, out sprite) && sprite != null)
        {
            if (target != null)
                target.sprite = sprite;
            if (onDone != null)
                onDone();
            return;
        }
        StartCoroutine(Download(url, target, onDone, cache));
    }

    IEnumerator Download(string url, Image target, UnityAction onDone, Dictionary<string, Sprite> cache)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.downloadHandler = new DownloadHandlerBuffer();
        AsyncOperation op = request.Send();
        while (!op.isDone)
            yield return null;

        if (!string.IsNullOrEmpty(request.error) || request.responseCode >= 400)
        {
            Debug.LogError("DownloadManager: " + url + " failed (" + request.responseCode + ") " + request.error);
            yield break;
        }

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(request.downloadHandler.data);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (cache != null)
            cache[url] = sprite;
        if (target != null)
            target.sprite = sprite;
        if (onDone != null)
            onDone();
    }
}
