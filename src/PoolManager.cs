using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// Pools of cloned list rows by tag. A spawn reuses a pooled clone of the same template or clones
/// the template under the template's parent; a despawn hides the object, resets its IReset
/// components and keeps it for the next spawn of that tag.
/// </summary>
public class PoolManager : MonoBehaviourSingleton<PoolManager>
{
    class PoolItem
    {
        public GameObject template;
        public GameObject obj;
    }

    Dictionary<string, List<PoolItem>> m_Pools = new Dictionary<string, List<PoolItem>>();
    Dictionary<GameObject, GameObject> m_Templates = new Dictionary<GameObject, GameObject>();

    public GameObject SpawnInList(string tag, GameObject template, List<GameObject> list)
    {
        GameObject obj = Spawn(tag, template);
        if (list != null)
            list.Add(obj);
        return obj;
    }

    public GameObject Spawn(string tag, GameObject template)
    {
        GameObject obj = null;
        List<PoolItem> pool;
        if (m_Pools.TryGetValue(tag, out pool))
        {
            pool.RemoveAll(item => item.obj == null);
            PoolItem found = pool.Find(item => item.template == template);
            if (found != null)
            {
                pool.Remove(found);
                obj = found.obj;
                obj.transform.SetParent(template.transform.parent, false);
            }
        }
        if (obj == null)
        {
            obj = Instantiate(template);
            obj.name = template.name;
            obj.transform.SetParent(template.transform.parent, false);
            m_Templates[obj] = template;
        }
        obj.transform.SetAsLastSibling();
        obj.SetActive(true);
        return obj;
    }

    public void DespawnList(string tag, List<GameObject> list)
    {
        if (list == null)
            return;
        foreach (GameObject obj in list)
            Despawn(tag, obj);
        list.Clear();
    }

    /// <summary>
    /// immediate: callers pass true for rows they hide at once; every despawn is immediate here.
    /// </summary>
    public void Despawn(string tag, GameObject obj, bool immediate = false)
    {
        if (obj == null)
            return;
        obj.SetActive(false);
        foreach (MonoBehaviour behaviour in obj.GetComponents<MonoBehaviour>())
        {
            IReset reset = behaviour as IReset;
            if (reset != null)
                reset.Reset();
        }

        GameObject template;
        m_Templates.TryGetValue(obj, out template);
        List<PoolItem> pool;
        if (!m_Pools.TryGetValue(tag, out pool))
        {
            pool = new List<PoolItem>();
            m_Pools.Add(tag, pool);
        }
        if (!pool.Exists(item => item.obj == obj))
            pool.Add(new PoolItem { template = template, obj = obj });
    }

    /// <summary>
    /// Destroys every pooled object (on a scene change).
    /// </summary>
    public void ClearAll()
    {
        foreach (List<PoolItem> pool in m_Pools.Values)
        {
            foreach (PoolItem item in pool)
            {
                if (item.obj != null)
                    Destroy(item.obj);
            }
        }
        m_Pools.Clear();
        m_Templates.Clear();
    }

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
