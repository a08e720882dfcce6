/*
 * SetContent picks the UIShopContent for a tab by its enum value (none when out of range) and sets
 * its starting item; the drag callbacks then pass each pointer step to it as a pixel and a world
 * delta. A change starts mid-drag when ShouldChangeInstant says so, or at drag end through
 * ShouldChange, and only if an item exists in that direction. Update runs _moveProgress from 0 to
 * 1 over _moveDuration: once moving out, then, after the index swap and onChangeItem, once more
 * coming back in. New drags are refused while a change runs.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag area of the character shop: drags the content of the current tab (UIShopContent) and, when a drag
/// goes far enough, moves it out and in again and reports the change of item (increment or not).
/// </summary>
public class UIShopCharacterInteraction : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	#region Fields
	[Header("Contents, indexed by ETab")]
	[SerializeField]
	private UIShopContent[] _contents = new UIShopContent[0];

	[Header("Movement")]
	[SerializeField]
	private float _moveDuration = 0.25f;

	public Action<bool> onChangeItem;

	private UIShopContent _current;
	private int _index;
	private int _count;
	private bool _isDragging;
	private bool _isChanging;
	private bool _isIncrementing;
	private float _moveProgress = 1f;
	private Vector2 _lastPointerPosition;
	#endregion

	#region Public
	public void SetContent(ETab tab, int selected, int count)
	{
		int index = (int)tab;
		_current = index >= 0 && index < _contents.Length ? _contents[index] : null;
		// Negative selections start at item 0; the upper end against count is only enforced when a
		// change is attempted.
		_index = Mathf.Max(selected, 0);
		_count = count;
		_isDragging = false;
		_isChanging = false;
		_moveProgress = 1f;

		if (_current != null)
			_current.SetIndex(_index);
	}

	public void Enter()
	{
		_isDragging = false;
		_isChanging = false;
		_moveProgress = 1f;

		if (_current != null)
			_current.Reset();
	}

	public void Reset()
	{
		_isDragging = false;
		_isChanging = false;
		_moveProgress = 1f;

		for (int i = 0; i < _contents.Length; i++)
		{
			if (_contents[i] != null)
				_contents[i].Reset();
		}
	}
	#endregion

	#region Drag
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (_current == null || _isChanging)
			return;

		_isDragging = true;
		_lastPointerPosition = eventData.position;
		_current.BeginDrag();
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!_isDragging)
			return;

		Vector2 delta = eventData.position - _lastPointerPosition;
		_lastPointerPosition = eventData.position;

		DragEventData data = new DragEventData();
		data.pixelDelta = delta;
		data.worldDelta = GetWorldDelta(eventData.position, delta);
		_current.Drag(data);

		if (_current.ShouldChangeInstant())
			BeginChange();
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!_isDragging)
			return;

		_isDragging = false;

		// A drag that ends short of the threshold sets progress to 0, so Update plays the return
		// movement with isChanging false.
		if (_current.ShouldChange())
			BeginChange();
		else
			_moveProgress = 0f;
	}
	#endregion

	#region Private
	private void Update()
	{
		if (_current == null || _isDragging)
			return;
		if (!_isChanging && _moveProgress >= 1f)
			return;

		// Example: with the default 0.25 s and a 60 fps frame of about 0.0167 s, progress grows by
		// about 0.067 per frame and reaches 1 after 15 frames.
		_moveProgress = Mathf.Clamp01(_moveProgress + Time.deltaTime / _moveDuration);
		_current.DoUpdate(_moveProgress, _isChanging);

		if (_isChanging && _moveProgress >= 1f)
		{
			// Out of view: come back in from the other side with the next item.
			_isChanging = false;
			// The index moves only once the out movement has finished, and SetIndex runs before
			// onChangeItem, so listeners already see the new item.
			_index += _isIncrementing ? 1 : -1;
			_current.SetToChangeTarget();
			_current.SetIndex(_index);
			_moveProgress = 0f;

			if (onChangeItem != null)
				onChangeItem(_isIncrementing);
		}
	}

	private void BeginChange()
	{
		_isDragging = false;
		_moveProgress = 0f;

		// _moveProgress is zeroed before this check, so a refused change still plays the return;
		// with _count 5 and _index 4 an increment is refused, with _index 0 a decrement is.
		Vector2 target = _current.GetChangeTarget();
		bool increment = _current.CurrentTargetIncrements(target);

		// No item further in that direction: spring back.
		if ((increment && _index >= _count - 1) || (!increment && _index <= 0))
			return;

		_isIncrementing = increment;
		_isChanging = true;
		_current.SetChangeTarget(target);
	}

	/// <summary>
	/// Without a main camera the pixel delta is used as is; otherwise both screen points are
	/// projected at depth 0 and subtracted.
	/// </summary>
	private static Vector3 GetWorldDelta(Vector2 position, Vector2 delta)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return new Vector3(delta.x, delta.y, 0f);

		Vector3 now = camera.ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
		Vector3 before = camera.ScreenToWorldPoint(new Vector3(position.x - delta.x, position.y - delta.y, 0f));
		return now - before;
	}
	#endregion
}
