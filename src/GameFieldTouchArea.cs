/*
 * Receives pointer down, up and drag events on its UI object and forwards each one to the matching
 * delegate when one is set. It also exposes tuning values for touch gestures.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameFieldTouchArea : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler {

	public OnDoubleTapGesture onDoubleTapGesture;
	public OnTouchStarted onTouchStarted;
	public OnTouchFinished onTouchFinished;
	public OnTouchMove onTouchMove;

	[Range(0,1)]
	[SerializeField]
	private float doubleTapGestureSensitivity = 0.2f;
	public float DoubleTapGestureSensitivity {
		get {
			return doubleTapGestureSensitivity;
		}
	}

	[Range(0, 1)]
	[SerializeField]
	private float moveToTargetGap = 0.05f;
	public float MoveToTargetGap
	{
		get
		{
			return moveToTargetGap;
		}
	}


	[Range(0, 1)]
	[SerializeField]
	private float swipeGestureSensitivity = 0.001f;
	public float SwipeGestureSensitivity
	{
		get
		{
			// The setting is stored as a fraction but returned as its reciprocal, so the default
			// 0.001 gives 1000. A setting of 0 yields float infinity.
			return 1 / swipeGestureSensitivity;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (onTouchStarted != null) {
			onTouchStarted(eventData);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (onTouchFinished != null) {
			onTouchFinished(eventData);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (onTouchMove != null) {
			onTouchMove(eventData);
		}
	}

	public delegate void OnDoubleTapGesture();
	public delegate void OnTouchStarted(PointerEventData eventData);
	public delegate void OnTouchFinished(PointerEventData eventData);
	public delegate void OnTouchMove(PointerEventData eventData);
}
