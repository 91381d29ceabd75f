/*
 * Scales this object to a fixed size with an overshooting tween while it is pressed, and back to
 * its starting scale when released.
 */
using UnityEngine;
using ElneRo;
using DG.Tweening;

public class ButtonScale : MonoBehaviour {
	Vector3 originalScale;
	float m_X;
	float m_Y;
	[SerializeField]
	private float targetScale = 1.1f;
	[SerializeField]
	private float duration = 0.1f;
	private void Awake () {
		originalScale = transform.localScale;
		// Each axis keeps the sign of the original scale, so a mirrored object with x of -1 grows
		// to -1.1 instead of flipping.
		m_X = originalScale.x < 0 ? targetScale * -1 : targetScale;
		m_Y = originalScale.y < 0 ? targetScale * -1 : targetScale;
	}
	private void Start () {
		EventListener.Get (gameObject).onPress += OnPressed;
	}
	void OnPressed (GameObject go, bool isPressed) {
		if (go == gameObject) {
			if (isPressed) {
				transform.DOScale (new Vector3 (m_X, m_Y, 1f), duration).SetEase (Ease.OutBack);
			}
			else {
				transform.DOScale (originalScale, duration).SetEase (Ease.InBack);
			}
		}
	}
}
