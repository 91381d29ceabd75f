/*
 * Runs a scrolling text ticker. StartUp resets, asks the server for marquee data, and queues
 * player and system strings; system strings with an interval are re-queued by coroutines. Update
 * pulls the next string whenever couldShowNextMarquee is true. Each string gets a pooled text
 * object that a DOTween sequence slides left, and the flag reopens once that object has moved its
 * own width plus a gap, so strings follow one behind another. Stop and Reset kill the tweens, stop
 * the loop coroutines, return text objects to the pool and empty the queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using ENUM;

public class Marquee : MonoBehaviour
{
    public GameObject marqueeTextOneSlot;
    private const string MARQUEE_ONE_SLOT_TAG = "MARQUEE_ONE_SLOT_TAG";

    private IEnumerator moveIEnumerator = null;
    private Queue<string> marqueeQueues = new Queue<string>();
    private List<IEnumerator> marqueeIEnumeratorList = new List<IEnumerator>();
    private List<Sequence> marqueeMoveSequenceList = new List<Sequence>();
    private List<GameObject> marqueeTextObjList = new List<GameObject>();

    private float picTextGap = 35.5f;
    private int textGap = 790;
    /// <summary>
    /// Gate polled by Update. It stays false while a string is still clearing its own width.
    /// </summary>
    private bool couldShowNextMarquee = false;

    public void StartUp()
    {
        Reset();
        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Marquee((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // Data that arrives after the lobby is no longer the current panel is dropped,
                // leaving the ticker idle.
                if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type != GamePanelType.GameLobby) return;

                foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().player_marquee.data_Dict.Keys)
                {
                    var playerMarquee = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().player_marquee.GetData(key);
                    // Slot 0 holds the nickname, then one slot per param_list entry in key order.
                    // A true value localizes the key and false uses it as is, so {A:true, B:false}
                    // gives [nickname, localized A, "B"].
                    var playerParams = new string[1 + playerMarquee.param_list.Count];
                    var playerNo = 0;
                    var playerMarqueeStr = string.Empty;
                    playerParams[playerNo] = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(playerMarquee.nickname);
                    foreach (var paramKey in playerMarquee.param_list.Keys)
                    {
                        playerNo += 1;
                        playerParams[playerNo] = playerMarquee.param_list[paramKey] ? ElneRo.Localization.GetString(paramKey) : paramKey;
                    }
                    playerMarqueeStr = ElneRo.Localization.GetString(playerMarquee.str_id, playerParams);
                    AddMarqueeQueue(playerMarqueeStr);
                }

                foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee.data_Dict.Keys)
                {
                    var systemMarquee = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee.GetData(key);
                    var systemMarqueeStr = ElneRo.Localization.GetString(systemMarquee.str_id);
                    // interval_sec 0 queues the string once. Any other value starts a loop that
                    // queues it now and again every interval_sec seconds until Reset stops it.
                    if (systemMarquee.interval_sec == 0)
                    {
                        AddMarqueeQueue(systemMarqueeStr);
                    }
                    else
                    {
                        var loopIEnumerator = LoopAddMarqueeQueue(systemMarqueeStr, systemMarquee.interval_sec);
                        marqueeIEnumeratorList.Add(loopIEnumerator);
                        StartCoroutine(loopIEnumerator);
                    }
                }
                // Set only after everything is queued; StartCoroutine has already run each loop up
                // to its first wait, so their first copies are in the queue.
                couldShowNextMarquee = true;
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                    Localization.GetString("016000012"),
                    Localization.GetString(errorCode.ToString()),
                    ElneRo.MessageType.Confirm
                );
            }
        });
    }

    void Update()
    {
        if (couldShowNextMarquee)
        {
            NextMarqueeQueue();
        }
    }

    public void Stop()
    {
        Reset();
    }

    #region Reset

    void Reset()
    {
        marqueeQueues.Clear();

        // Killed sequences do not reach their completion callbacks, so the objects they moved are
        // despawned by the loop below instead.
        foreach (var tween in marqueeMoveSequenceList)
        {
            tween.Kill();
        }
        marqueeMoveSequenceList.Clear();

        foreach (var ienumerator in marqueeIEnumeratorList)
        {
            if (ienumerator != null) StopCoroutine(ienumerator);
        }
        marqueeIEnumeratorList.Clear();

        marqueeIEnumeratorList.Add(moveIEnumerator);

        foreach (var marqueeTextObj in marqueeTextObjList)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MARQUEE_ONE_SLOT_TAG, marqueeTextObj);
        }
        marqueeTextObjList.Clear();

        couldShowNextMarquee = false;
    }

    #endregion

    #region Add Queue

    IEnumerator LoopAddMarqueeQueue(string str, int loopSeconds)
    {
        while (true)
        {
            AddMarqueeQueue(str);
            yield return new WaitForSeconds(loopSeconds);
        }
    }

    void AddMarqueeQueue(string str)
    {
        marqueeQueues.Enqueue(str);
    }

    #endregion

    #region Next Queue

    void NextMarqueeQueue()
    {
        // An empty queue leaves the flag true, so Update keeps polling every frame until a string
        // arrives.
        if (marqueeQueues.Count <= 0) return;

        couldShowNextMarquee = false;

        var str = marqueeQueues.Dequeue();
        var marqueeTextObj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(MARQUEE_ONE_SLOT_TAG, marqueeTextOneSlot);
        // Pooled objects are reused, so the position is reset to the start point.
        marqueeTextObj.transform.localPosition = Vector3.zero;
        marqueeTextObj.GetComponent<Text>().text = str;
        marqueeTextObj.SetActive(true);
        marqueeTextObjList.Add(marqueeTextObj);

        moveIEnumerator = MoveMarqueeNextFrame(marqueeTextObj, str);
        StartCoroutine(moveIEnumerator);
    }

    IEnumerator MoveMarqueeNextFrame(GameObject obj, string str)
    {
        // Waits one frame so sizeDelta is read after the new text has been set for a frame.
        yield return 0;

        var showNextDistance = (int)(obj.GetComponent<RectTransform>().sizeDelta.x + picTextGap);
        // Speed is 3 units per frame at 60 frames per second, i.e. 180 per second. A 400-wide text
        // gives distance 435 (435.5 cast to int) and frees the next string after about 2.4 s,
        // while the full slide of 435 + 790 = 1225 takes about 6.8 s.
        var showNextMarqueeTime = showNextDistance / 3f / 60f;

        var tweenSequence = DOTween.Sequence();
        marqueeMoveSequenceList.Add(tweenSequence);
        tweenSequence
            .Append(obj.transform.DOLocalMoveX(-(showNextDistance + textGap), (showNextDistance + textGap) / 3f / 60f).SetEase(Ease.Linear))
            .InsertCallback(showNextMarqueeTime, () => { couldShowNextMarquee = true; })
            .AppendCallback(() =>
            {
                // On completion the sequence removes itself from the kill list and despawns its
                // own object.
                marqueeMoveSequenceList.Remove(tweenSequence);
                DespawnMarquee(obj);
            })
            ;
    }

    void DespawnMarquee(GameObject obj)
    {
        // Objects no longer tracked, e.g. already returned by Reset, are not despawned again.
        if (marqueeTextObjList.Count > 0 && marqueeTextObjList.Contains(obj))
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MARQUEE_ONE_SLOT_TAG, obj);
            marqueeTextObjList.Remove(obj);
        }
    }

    #endregion
}
