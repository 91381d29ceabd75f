/*
 * Slides five UI clouds leftward along their local X axis using DOTween tweens, all started once
 * from Start. Each cloud has its own duration, but all share one offset, one loop count and linear
 * easing.
 */
using DG.Tweening;

using UnityEngine;

public class CloudAnimation : MonoBehaviour
{
    public GameObject _cloud1_obj;
    public GameObject _cloud2_obj;
    public GameObject _cloud3_obj;
    public GameObject _cloud4_obj;
    public GameObject _cloud5_obj;
    /// <summary>
    /// Tween duration in seconds for each cloud. Every cloud travels the same _offset, so a longer
    /// time gives a slower cloud.
    /// </summary>
    public float cloudAnimationTime1;
    public float cloudAnimationTime2;
    public float cloudAnimationTime3;
    public float cloudAnimationTime4;
    public float cloudAnimationTime5;
    /// <summary>
    /// Distance subtracted from each cloud's starting local X. For example, a start x of 200 with
    /// an offset of 50 tweens to 150, and a positive value moves clouds left.
    /// </summary>
    public float _offset;
    /// <summary>
    /// Passed straight to SetLoops. DOTween treats -1 as endless, and its default Restart loop type
    /// snaps each cloud back to its start before replaying.
    /// </summary>
    public int loopCount;
    void Start()
    {
        CloudMoveAnimation();
    }

    void CloudMoveAnimation()
    {
        // The target X is read once here, so each tween is relative to where the cloud sits when
        // Start runs.
        RectTransform rectTransform1 = _cloud1_obj.GetComponent<RectTransform>();
        _cloud1_obj.GetComponent<RectTransform>().DOLocalMoveX(rectTransform1.localPosition.x - _offset, cloudAnimationTime1).SetLoops(loopCount).SetEase(Ease.Linear);
        RectTransform rectTransform2 = _cloud2_obj.GetComponent<RectTransform>();
        _cloud2_obj.GetComponent<RectTransform>().DOLocalMoveX(rectTransform2.localPosition.x - _offset, cloudAnimationTime2).SetLoops(loopCount).SetEase(Ease.Linear);
        RectTransform rectTransform3 = _cloud3_obj.GetComponent<RectTransform>();
        _cloud3_obj.GetComponent<RectTransform>().DOLocalMoveX(rectTransform3.localPosition.x - _offset, cloudAnimationTime3).SetLoops(loopCount).SetEase(Ease.Linear);
        RectTransform rectTransform4 = _cloud4_obj.GetComponent<RectTransform>();
        _cloud4_obj.GetComponent<RectTransform>().DOLocalMoveX(rectTransform4.localPosition.x - _offset, cloudAnimationTime4).SetLoops(loopCount).SetEase(Ease.Linear);
        RectTransform rectTransform5 = _cloud5_obj.GetComponent<RectTransform>();
        _cloud5_obj.GetComponent<RectTransform>().DOLocalMoveX(rectTransform5.localPosition.x - _offset, cloudAnimationTime5).SetLoops(loopCount).SetEase(Ease.Linear);
    }
}
