using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of icons made from one template, one of which has the focus: Populate clones the template
/// once per entry under this object and focuses the first; tapping an icon focuses it.
/// </summary>
public class FourAnchorScrollSnap : MonoBehaviour
{
    private List<GameObject> m_Items = new List<GameObject>();

    private Action<GameObject, int> m_OnFocus;

    private Action<GameObject, int> m_OnUpdate;

    /// <summary>
    /// Makes count icons from template, calls onUpdate for each and onFocus for the first, and
    /// returns the icons in order.
    /// </summary>
    public GameObject[] Populate(GameObject template, int count, Action<GameObject, int> onFocus, Action<GameObject, int> onUpdate)
    {
        Clear();
        m_OnFocus = onFocus;
        m_OnUpdate = onUpdate;
        template.SetActive(false);
        for (int i = 0; i < count; i++)
        {
            GameObject item = Instantiate(template, transform);
            item.name = template.name + "_" + i;
            item.SetActive(true);
            EventListener.Get(item).onClick = OnClickItem;
            m_Items.Add(item);
            if (m_OnUpdate != null)
                m_OnUpdate(item, i);
        }
        if (m_Items.Count > 0)
            Focus(0);
        return m_Items.ToArray();
    }

    public void Clear()
    {
        foreach (GameObject item in m_Items)
            Destroy(item);
        m_Items.Clear();
    }

    private void OnClickItem(GameObject go)
    {
        Focus(m_Items.IndexOf(go));
    }

    private void Focus(int index)
    {
        if (index >= 0 && m_OnFocus != null)
            m_OnFocus(m_Items[index], index);
    }
}
