using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StarControl : MonoBehaviour
{
    public GameObject original_Obj;

    private List<GameObject> m_objList = new List<GameObject>();


	/// <summary>
	/// Returns all previously spawned stars to the pool before spawning, so repeated calls replace
	/// the row instead of adding to it; a count of zero or less leaves it empty.
	/// </summary>
	public void SetAmount(int count)
	{
		PoolManager.Instance.DespawnList(CONST.CHARACTER_STAR_SPRITE_NAME, m_objList);

		// The sprite is set on the template before the first spawn, so every star carries it.
		original_Obj.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_STAR_SPRITE_NAME);

		for (int i = 0; i < count; i++)
		{
			var spiritObj = PoolManager.Instance.SpawnInList(CONST.CHARACTER_STAR_SPRITE_NAME, original_Obj, m_objList);
			spiritObj.name = i.ToString();

			spiritObj.SetActive(true);
		}

		// Forces the layout to update in the same frame so the new star count is positioned before
		// drawing.
		LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponent<RectTransform>());

	}
}
