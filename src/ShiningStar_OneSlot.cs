/*
 * Plays one twinkle on a star image and then destroys its object. The sequence fades out, grows to
 * a random scale, pauses, fades back in and shrinks, about 4.1 seconds in all.
 */
using UnityEngine;
using DG.Tweening;
using ElneRo;
using UnityEngine.UI;

public class ShiningStar_OneSlot : MonoBehaviour
{
    /// <summary>
    /// Both fields default to 0, so the star turns fully transparent and shrinks to nothing on x
    /// and y.
    /// </summary>
    private float alphaZero, sizeMin;
    private float alphaOne = 1f;
    private float fullColor = 255f;
    private float randMin = 0.3f; 
    private float randMax = 0.7f; 
    private float animationTime = 1f; 
    private float sizeMax = 1f; 
    private float waitTime = 0.1f; 

    void Start()
    {
        StarAnimation();
    }

    void StarAnimation()
    {
        Sequence seq = DOTween.Sequence();
        Image thisImage = gameObject.GetComponent<Image>();

        Tweener changeAlpha = thisImage.DOColor(new Color(fullColor, fullColor, fullColor, alphaZero), animationTime);
        Tweener colorDayn = thisImage.DOColor(new Color(fullColor, fullColor, fullColor, alphaOne), animationTime);

        // One random size between 0.3 and 0.7 is shared by x and y, while z stays at 1.
        float randSize = Random.Range(randMin, randMax);
        Tweener originSize = thisImage.transform.DOScale(new Vector3(randSize, randSize, sizeMax), animationTime);
        Tweener randSizeProcess = thisImage.transform.DOScale(new Vector3(sizeMin, sizeMin, sizeMax), animationTime);

        seq.Append(changeAlpha);
        seq.Append(originSize);
        seq.AppendInterval(waitTime);
        seq.Append(colorDayn);
        seq.Append(randSizeProcess);
        // The whole GameObject is destroyed only after the last tween in the sequence finishes.
        seq.onComplete = () =>
        {
            Destroy(gameObject);
        };
    }
}
