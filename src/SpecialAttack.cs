/*
 * Loads a character's body, effect and face textures from the Resources folder "Character/<id>/"
 * and shows them in three raw images.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialAttack : MonoBehaviour
{
	public RawImage char_Texture;
	public RawImage effect_Texture;
	public RawImage face_Texture;

	private const string path = "Character/{0}/{1}";

	public void SetInfo(string id)
	{
		string charPath = string.Format(path, id, "character");
		// Resources.Load gives null for a missing path and "as" gives null for a non-texture, so
		// the image is left with no texture.
		Texture2D char_Source = Resources.Load(charPath) as Texture2D;
		char_Texture.texture = char_Source;

		string effentsPath = string.Format(path, id, "effects");
		Texture2D effect_Source = Resources.Load(effentsPath) as Texture2D;
		effect_Texture.texture = effect_Source;

		string facePath = string.Format(path, id, "face");
		Texture2D face_Source = Resources.Load(facePath) as Texture2D;
		face_Texture.texture = face_Source;
	}
}
