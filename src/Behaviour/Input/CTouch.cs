/*
 * Keeps the state of one finger, copied each frame from Unity's Touch or from a plain position. On
 * top of that it tracks the start point, the total distance moved and which IInput object owns the
 * touch. Set updates the movement state, and Use, IsOwner and Reset manage ownership. Ownership is
 * released only through Reset, which CInput calls once a touch ends or is cancelled.
 */
using System;
using UnityEngine;

[Serializable]
public class CTouch 
{
	[SerializeField] private Vector2 _position = Vector2.zero;
	[SerializeField] private Vector2 _startPosition = Vector2.zero;
	[SerializeField] private Vector2 _rawPosition = Vector2.zero;
	[SerializeField] private Vector2 _deltaPosition = Vector2.zero;
	[SerializeField] private int _fingerId = 0;
	[SerializeField] private float _deltaTime = 0f;
	[SerializeField] private int _tapCount = 0;
	[SerializeField] private TouchPhase _phase = TouchPhase.Canceled;
	[SerializeField] private bool _isUsed = false;
	[SerializeField] private int _userId = 0;
	/// <summary>
	/// Total path length since Began, not the straight-line distance from the start.
	/// </summary>
	[SerializeField] private float _distance = 0;
	[SerializeField] private bool  _isLocked = false;

	public CTouch() 
	{
		// A new touch counts as Canceled, so CInput treats empty slots as inactive.
		_phase = TouchPhase.Canceled;
	}

	public int FingerId {
		get { return _fingerId; }
	}
	
	public Vector2 Position {
		get { return _position; }
	}

	public Vector2 StartPosition {
		get { return _startPosition; }
	}
	
	public Vector2 RawPosition {
		get { return _rawPosition; }
	}
	
	public Vector2 DeltaPosition {
		get { return _deltaPosition; }
	}
	
	public float DeltaTime {
		get { return _deltaTime; }
	}
	
	public int TapCount {
		get { return _tapCount; }
	}
	
	public TouchPhase Phase {
		get { return _phase; }
	}
	
	public bool IsUsed {
		get { return _isUsed; }
	}
	
	public int UserId {
		get { return _userId; }
	}
	
	public float Distance {
		get { return _distance; }
	}
	
	public bool IsLocked {
		get { return _isLocked; }
	}

	public void Set(Touch touch) 
	{
		_fingerId 	  = touch.fingerId;
		// The delta is taken against the previous position before it is overwritten. From (10,10)
		// to (13,14) the delta is (3,4) and Distance grows by 5. On Began the delta is zero.
		_deltaPosition = touch.phase != TouchPhase.Began ? touch.position - Position : Vector2.zero;
		_position 	  = touch.position;
		_rawPosition  = touch.rawPosition;
		_deltaTime    = touch.deltaTime;
		_tapCount     = touch.tapCount;
		_phase        = touch.phase;
		if (_phase != TouchPhase.Began) 
		{
			_distance += _deltaPosition.magnitude;
		} 
		else 
		{
			_startPosition = _position;
			// A new press starts the touch unlocked, but Distance is cleared only by Reset.
			_isLocked = false;
		}
	}

	/// <summary>
	/// Overload for input that has no Touch struct. The raw position is set equal to the position.
	/// </summary>
	public void Set(int fingerId, Vector2 position, float deltaTime, int tapCount, TouchPhase phase) 
	{
		_fingerId 	  = fingerId;
		_deltaPosition = phase != TouchPhase.Began ? position - Position : Vector2.zero;
		_position 	  = position;
		_rawPosition  = position;
		_deltaTime    = deltaTime;
		_tapCount     = tapCount;
		_phase        = phase;
		if (_phase != TouchPhase.Began) 
		{
			_distance += _deltaPosition.magnitude;
		} 
		else 
		{
			_startPosition = _position;
			_isLocked = false;
		}
	}

	public bool Use(IInput obj, bool isTakeOver = false, bool isLocked = false)
	{
		// Fails only when another object holds the touch and isTakeOver is false. A takeover
		// replaces the owner and its lock flag.
		if ((!isTakeOver) && (IsUsed) && (obj.GetInstanceID() != UserId))
		{
			return false;
		}
		_isUsed = true;
		_isLocked = isLocked;
		_userId = obj.GetInstanceID();
		return true;
	}

	public bool IsOwner(IInput obj)
	{
		// After Reset the owner id is -1, so no object matches.
		return obj.GetInstanceID() == UserId;
	}
	
	/// <summary>
	/// Phase and positions are kept. Only ownership, the lock and the distance are cleared.
	/// </summary>
	public void Reset()
	{
		_isUsed = false;
		_isLocked = false;
		_userId = -1;
		_distance = 0f;
	}

	public override string ToString() 
	{
		return string.Format("[CTouch: FingerId={0}, Position={1}, RawPosition={2}, DeltaPosition={3}, DeltaTime={4}, TapCount={5}, Phase={6}, IsUsed={7}, UserId={8}]", FingerId, Position, RawPosition, DeltaPosition, DeltaTime, TapCount, Phase, IsUsed, UserId);
	}
}
