using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The rope the player pulls: pressing it starts a drag, letting go after a pull calls the
/// registered listener once; startRecover lets the rope return to rest.
/// </summary>
public class RopeDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool dragging;

    public bool startRecover;

    private Action m_Listener;

    public void RegisterListener(Action listener)
    {
        m_Listener = listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_Listener != null)
            dragging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!dragging)
            return;
        Action listener = m_Listener;
        m_Listener = null;
        listener();
    }

    private void Update()
    {
        if (startRecover && dragging)
            dragging = false;
    }
}
