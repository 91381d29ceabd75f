using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Tap and drag receiver of a UI object: <c>EventListener.Get(go).onClick = ...</c>.
/// The EventSystem's pointer events on the object call the delegates with the object.
/// </summary>
public class EventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool isPressed);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	/// <summary>Tapped (pointer down and up on the object).</summary>
	public VoidDelegate onClick;
	/// <summary>Pointer down (true) and up (false).</summary>
	public BoolDelegate onPress;
	/// <summary>Each drag move, with the move since the last one.</summary>
	public VectorDelegate onDrag;
	public VoidDelegate onDragBegin;
	public VoidDelegate onDragEnd;

	/// <summary>
	/// The object's EventListener, added when it has none.
	/// </summary>
	public static EventListener Get(GameObject go) {
		EventListener listener = go.GetComponent<EventListener>();
		if(listener == null) listener = go.AddComponent<EventListener>();
		return listener;
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(onClick != null) onClick(gameObject);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(onPress != null) onPress(gameObject, true);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if(onPress != null) onPress(gameObject, false);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if(onDragBegin != null) onDragBegin(gameObject);
	}

	public void OnDrag(PointerEventData eventData) {
		if(onDrag != null) onDrag(gameObject, eventData.delta);
	}

	public void OnEndDrag(PointerEventData eventData) {
		if(onDragEnd != null) onDragEnd(gameObject);
	}
}

/// <summary>
/// An EventListener for objects inside a scroll view: drags go on to the ScrollRect above the
/// object so the list still scrolls, and a tap that ends a drag is not taken as a click.
/// </summary>
public class EventListenerScroll : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public EventListener.VoidDelegate onClick;
	public EventListener.BoolDelegate onPress;

	private bool m_Dragged;

	public static EventListenerScroll Get(GameObject go) {
		EventListenerScroll listener = go.GetComponent<EventListenerScroll>();
		if(listener == null) listener = go.AddComponent<EventListenerScroll>();
		return listener;
	}

	private ScrollRect ParentScrollRect() {
		return transform.parent != null ? transform.parent.GetComponentInParent<ScrollRect>() : null;
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(m_Dragged) return;
		if(onClick != null) onClick(gameObject);
	}

	public void OnPointerDown(PointerEventData eventData) {
		m_Dragged = false;
		if(onPress != null) onPress(gameObject, true);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if(onPress != null) onPress(gameObject, false);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		m_Dragged = true;
		IBeginDragHandler handler = ParentScrollRect() as IBeginDragHandler;
		if(handler != null) handler.OnBeginDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		IDragHandler handler = ParentScrollRect() as IDragHandler;
		if(handler != null) handler.OnDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData) {
		IEndDragHandler handler = ParentScrollRect() as IEndDragHandler;
		if(handler != null) handler.OnEndDrag(eventData);
	}
}
