/*
 * Turns pointer drags into scaled offsets: start and end raise plain events, and each drag update
 * reports the pointer's total displacement since the drag's first update, multiplied per axis by
 * _dragSpeed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ドラッグ操作によるスクロールを実装するセンサー
/// </summary>
public class DragSensor : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public event System.Action<Vector2> OnUpdateDrag;
	public event System.Action OnDragStart;
	public event System.Action OnDragEnd;

	[SerializeField]
	private Vector2 _dragSpeed = new Vector2(1f, 1f);

	private Vector2 _basePos = Vector2.zero;
	private bool _resetDelta = true;

	public void OnBeginDrag(PointerEventData eventData)
	{
		this._resetDelta = true;
		this._basePos = eventData.position;

		OnDragStart?.Invoke();
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		this._resetDelta = true;
		OnDragEnd?.Invoke();
	}

	public void OnDrag(PointerEventData eventData)
	{
		var pos = eventData.position;

		// The first update of each drag rebases to the current position, so it reports zero.
		if(this._resetDelta)
		{
			this._basePos = pos;
			this._resetDelta = false;
		}

		var delta = pos - this._basePos;
		delta = Vector2.Scale(delta, this._dragSpeed);
		OnUpdateDrag?.Invoke(delta);
	}

}
