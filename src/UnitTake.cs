/*
 * Loops forever from Start: fades unit_btn's Bg_Image to opaque white and Take_Text to opaque
 * black over 0.5 s, holds for 4 s, fades both to transparent, then waits 30 s.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UnitTake : MonoBehaviour 
{
    public GameObject unit_btn;
	// Use this for initialization
	void Start () 
	{
        ShowMessage();
	}
	
    private void ShowMessage()
    {
        Tweener mb = unit_btn.transform.Find("Bg_Image").GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.5f);
        Tweener tb = unit_btn.transform.Find("Take_Text").GetComponent<Text>().DOColor(new Color(0, 0, 0, 1), 0.5f);

        Sequence ms = DOTween.Sequence();
        ms.SetLoops(-1);
        ms.Append(mb);
        ms.Join(tb);
        ms.AppendInterval(4);

        // The fade-out needs new tweens; reassigning mb and tb leaves the tweens already in the
        // sequence unchanged.
        mb = unit_btn.transform.Find("Bg_Image").GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), 0.5f);
        tb = unit_btn.transform.Find("Take_Text").GetComponent<Text>().DOColor(new Color(0, 0, 0, 0), 0.5f);
        ms.Append(mb);
        ms.Join(tb);
        ms.AppendInterval(30);
    }

}
