/*
 * Pushes self_Color onto the Image, RawImage or Text of every descendant, in edit mode as well,
 * and reapplies only when the color changes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ColorAnimation : MonoBehaviour
{
	public Color self_Color;
	private Color m_Color;

	void LateUpdate()
	{
		if (m_Color != self_Color)
		{
			SetColor(this.transform);
		}
	}

	private void SetColor(Transform parent)
	{
		// The root object is skipped, and each child gets at most one component recolored.
		foreach (Transform child in parent)
		{
			if (child.GetComponent<Image>() != null)
			{
				child.GetComponent<Image>().color = self_Color;
			}

			else if (child.GetComponent<RawImage>() != null)
			{
				child.GetComponent<RawImage>().color = self_Color;
			}

			else if (child.GetComponent<Text>() != null)
			{
				child.GetComponent<Text>().color = self_Color;
			}

			SetColor(child);
		}
		m_Color = self_Color;
	}
}
