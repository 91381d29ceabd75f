/*
 * Pulses a row of arrow images: on enable each is reset to a faint white and a coroutine starts an
 * endless yoyo fade to opaque on one arrow after another, arrowAnimationGap seconds apart; on
 * disable each arrow's tween is killed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElneRo;

public class ArrowHint : MonoBehaviour
{
	
	public UnityEngine.UI.Image[] arrowGraphic;
	public float arrowAnimationGap = 0.2f;
	public float arrowAnimationOnceTime = 0.6f;
	private Color startColor = new Color(1,1,1, 85f/ 255f);
	private Color endColor = new Color(1,1,1,1);

	private void OnEnable()
	{
		InitArrowsColor();
		StartCoroutine(StartAnimation());
	}

	private void OnDisable()
	{
		StopAnimation();
	}

	private void StopAnimation()
	{
		for (int i = 0; i < arrowGraphic.Length; i++)
		{
			// Killed without completing, so each arrow keeps its current colour until the next
			// enable resets it.
			DOTween.Kill(arrowGraphic[i], false);
		}
	}

	private void InitArrowsColor()
	{
		for (int i = 0; i < arrowGraphic.Length; i++)
		{
			arrowGraphic[i].color = startColor;
		}
	}

	IEnumerator StartAnimation()
	{
		for (int i = 0; i < arrowGraphic.Length; i++)
		{
			arrowGraphic[i].DOColor(endColor, arrowAnimationOnceTime).SetLoops(-1, LoopType.Yoyo);
			yield return new WaitForSeconds(arrowAnimationGap);
		}
	}
}
