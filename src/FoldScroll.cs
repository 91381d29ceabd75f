using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroll list of the bottom member bar: Populate lays out the given entries in order and hands
/// each one, with its index, to the caller's fill callback; Clear forgets them.
/// </summary>
public class FoldScroll : MonoBehaviour
{
    private List<GameObject> m_Items = new List<GameObject>();

    public void Populate(List<GameObject> items, System.Action<GameObject, int> onFill)
    {
        m_Items = items;
        for (int i = 0; i < m_Items.Count; i++)
        {
            m_Items[i].transform.SetSiblingIndex(i);
            if (onFill != null) onFill(m_Items[i], i);
        }
    }

    public void Clear()
    {
        m_Items = new List<GameObject>();
    }
}
