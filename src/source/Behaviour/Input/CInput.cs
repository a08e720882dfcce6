/*
 * Single input hub that mirrors Unity touches into CTouch slots indexed by finger id. Objects that
 * implement IInput claim touches through these slots. Update copies the current touches each
 * frame, and LateUpdate releases the ownership of touches that ended or were cancelled. So a claim
 * lasts until the end of the frame in which its finger lifts. TryGetTouch only finds a touch, and
 * callers claim it with CTouch.Use.
 */
using System;
using UnityEngine;

public class CInput : MonoBehaviour 
{
	/// <summary>
	/// Eleven slots at first, which grow when a higher finger id shows up.
	/// </summary>
	[SerializeField] private CTouch[] touches = new CTouch[11];
	private bool isEnabled = true;

	private static CInput instance = null;
	
	void Awake()
	{
		if ((instance != null) && (!this.Equals(instance)))
		{
			// A duplicate removes only this component, not its GameObject.
			Destroy(this);
			return;
		}
		instance = this;
		for (int i = 0; i < touches.Length; i++)
		{
			// Replaces any values serialized in the scene with fresh Canceled touches.
			touches[i] = new CTouch();
		}
	}
	
	void OnDestroy()
	{
		if (this.Equals(instance))
		{
			instance = null;
		}
	}
	
	void Update() 
    {
    	if (!isEnabled)
    	{
    		return;
    	}
        for (int i = 0; i < Input.touchCount; ++i) 
        {
            Touch touch = Input.GetTouch(i);
            if (touch.fingerId >= touches.Length)
            {
            	int old = touches.Length;
            	// Grows to fit the id. Finger id 12 with 11 slots resizes to 13 and fills slots 11
            	// and 12.
            	ArrayUtility.Resize(ref touches, touch.fingerId + 1);
            	for (; old < touches.Length; old++)
            	{
            		touches[old] = new CTouch();
            	}
            }
            if (touches[touch.fingerId] == null)
            {
            	touches[touch.fingerId] = new CTouch();
            }
            touches[touch.fingerId].Set(touch);
        }
    }

    void LateUpdate()
    {
    	for (int i = 0; i < touches.Length; i++)
    	{
    		CTouch touch = touches[i];
    		if ((touch.Phase == TouchPhase.Canceled) || (touch.Phase == TouchPhase.Ended))
    		{
    			touch.Reset();
    		}
    	}
    }

    public static bool TryGetTouch(IInput obj, out CTouch touch, bool overrideUsage = false)
    {
    	CTouch[] touches = Instance.touches;
    	// Unless overrideUsage is set, a touch the object already owns is returned first, in any
    	// phase.
    	if (!overrideUsage)
    	{
    		for (int i = 0; i < touches.Length; i++)
	    	{
	    		CTouch aTouch = touches[i];
	    		if (!aTouch.IsUsed)
	    		{
	    			continue;
	    		}
	    		if (aTouch.UserId != obj.GetInstanceID())
	    		{
	    			continue;
	    		}
	    		touch = aTouch;
	    		return true;
	    	}
    	}
    	for (int i = 0; i < touches.Length; i++)
    	{
    		CTouch aTouch = touches[i];
    		if ((!overrideUsage) && (aTouch.IsUsed) && (aTouch.UserId != obj.GetInstanceID()))
    		{
    			continue;
    		}
    		// A lock held by another object blocks the touch even when overrideUsage is set.
    		if ((aTouch.IsLocked) && (aTouch.UserId != obj.GetInstanceID()))
    		{
    			continue;
    		}
    		// Only touches in the Began phase can be newly picked up, so a finger that is already
    		// moving cannot be taken.
    		if (aTouch.Phase != TouchPhase.Began)
    		{
    			continue;
    		}
    		if (!obj.Usable(aTouch))
    		{
    			continue;
    		}
    		touch = aTouch;
    		return true;
    	}
    	// On failure the out value is a new Canceled touch instead of null.
    	touch = new CTouch();
    	return false;
    }

    public static CTouch GetTouch(int index)
    {
    	// There is no range check, so the index must be below the current slot count.
    	return Instance.touches[index];
    }
    
	public static bool HasInput(IInput obj)
	{
		CTouch[] touches = Instance.touches;
	    for (int i = 0; i < touches.Length; i++)
    	{
    		CTouch aTouch = touches[i];
    		if (aTouch.IsOwner(obj))
    		{
    			return true;
    		}
    	}
    	return false;
	}

    public static void SetEnabled(bool enable)
    {
    	Instance.isEnabled = enable;
    	if (!enable)
    	{
    		// Disabling also drops every claim and phase, so nothing is left owned when input
    		// resumes.
    		Clear();
    	}
    }

    private static CInput Instance {
    	get {
    		if (instance == null)
			{
				instance = FindObjectOfType<CInput>();
			}
			// Outside play mode no CInput is created, so Instance can be null there.
			if ((instance == null) && (Application.isPlaying))
			{
				instance = new GameObject("CInput").AddComponent<CInput>();
			}
			return instance;
    	}
    }

    public static int TouchCount() 
    {
    	int count = 0;
    	CTouch[] touches = Instance.touches;
    	for (int i = 0; i < touches.Length; i++)
    	{
    		// Empty and released slots hold Canceled or Ended, so only fingers currently down are
    		// counted.
    		if ((touches[i].Phase != TouchPhase.Ended) && (touches[i].Phase != TouchPhase.Canceled))
			{
    			count++;
			}
    	}
    	return count;
    }

    public static void Clear()
    {
    	CTouch[] touches = Instance.touches;
    	for (int i = 0; i < touches.Length; i++)
    	{
    		// New objects instead of Reset, so phases and positions are cleared too.
    		touches[i] = new CTouch();
    	}
    }
}
