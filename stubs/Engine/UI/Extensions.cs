// Stand-in for UnityEngine.UI.Extensions (the Unity UI Extensions library): ScrollSnap, Gradient, TextPic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    // Pages through the children of its ScrollRect's content; reports the page on Start, on ChangePage and when
    // the number of pages changes.
    public class ScrollSnap : MonoBehaviour
    {
        public delegate void PageSnapChange(int page);

        public event PageSnapChange onPageChange;

        public int ItemsVisibleAtOnce = 1;

        int m_CurrentPage;
        int m_LastPages = -1;

        // Pages the content holds: its active children over ItemsVisibleAtOnce. Without a ScrollRect content it is one page.
        public int MaxPage
        {
            get
            {
                ScrollRect rect = null;
                foreach (var c in GetComponents<Component>())
                    if (c is ScrollRect) { rect = (ScrollRect)c; break; }
                if (rect == null || rect.content == null) return 1;
                int items = 0;
                Transform t = rect.content;
                for (int i = 0; i < t.childCount; i++)
                    if (t.GetChild(i).gameObject.activeSelf) items++;
                int per = ItemsVisibleAtOnce < 1 ? 1 : ItemsVisibleAtOnce;
                return (items + per - 1) / per;
            }
        }

        public int CurrentPage() { return m_CurrentPage; }

        public void ChangePage(int page)
        {
            if (0 <= page && page < MaxPage)
                PageChanged(page);
        }

        public void NextScreen() { if (m_CurrentPage < MaxPage - 1) PageChanged(m_CurrentPage + 1); }

        public void PreviousScreen() { if (m_CurrentPage > 0) PageChanged(m_CurrentPage - 1); }

        void Start()
        {
            m_LastPages = MaxPage;
            PageChanged(m_CurrentPage);
        }

        void Update()
        {
            int pages = MaxPage;
            if (pages == m_LastPages) return;
            m_LastPages = pages;
            PageChanged(m_CurrentPage >= pages ? System.Math.Max(0, pages - 1) : m_CurrentPage);
        }

        void PageChanged(int currentPage)
        {
            m_CurrentPage = currentPage;
            if (onPageChange != null) onPageChange(currentPage);
        }
    }

    public class Gradient : BaseMeshEffect
    {
        public Color vertex1 = Color.white;
        public Color vertex2 = Color.black;
    }

    public class TextPic : Text
    {
    }
}
