/*
 * Holds the kills of the current throw as a list of Kill records and answers filtered count
 * queries over them. Every query walks the whole list, so each costs time in proportion to the
 * kill count. GameSessionStatistics adds kills through AddKill and clears the list when a throw
 * starts and when it ends, so the counts cover one throw at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThrowSession
{
    /// <summary>
    /// Value type with no setters, so a stored Kill can't be altered through its properties.
    /// </summary>
    public struct Kill
    {
        [SerializeField]
        private int _id;
        [SerializeField]
        private EElementType _elementType;
        [SerializeField]
        private bool _isLongshot;
        [SerializeField]
        private float _throwDistance;
        [SerializeField]
        private Vector2 _position;

        public Kill(int id, EElementType type, bool isLongshot, float throwDistance, Vector2 position)
        {
            _id = id;
            _elementType = type;
            _isLongshot = isLongshot;
            _throwDistance = throwDistance;
            _position = position;
        }

        public int Id { get { return _id; } }
        public EElementType ElementType { get { return _elementType; } }
        public bool IsLongshot { get { return _isLongshot; } }
        public float ThrowDistance { get { return _throwDistance; } }
        public Vector2 Position { get { return _position; } }

        /// <summary>
        /// True when every bit of element is present in the kill's type. A Fire|Ice kill passes
        /// Fire and Fire|Ice, but a Fire-only kill fails Fire|Ice. Any element whose value is 0
        /// matches every kill.
        /// </summary>
        public bool HasElement(EElementType element)
        {
            return (_elementType & element) == element;
        }
    }

    /// <summary>
    /// Starts with capacity 16 and grows as needed.
    /// </summary>
    private List<Kill> kills = new List<Kill>(16);
    public Action<Kill, int> onKillAdded;

    public int KillCount { get { return kills.Count; } }

    /// <summary>
    /// The count passed to onKillAdded already includes the new kill, so the first kill reports 1.
    /// </summary>
    public void AddKill(int unitId, EElementType type, bool isLongshot, float throwDistance, Vector2 position)
    {
        Kill kill = new Kill(unitId, type, isLongshot, throwDistance, position);
        kills.Add(kill);

        if (onKillAdded != null)
            onKillAdded(kill, kills.Count);
    }

    /// <summary>
    /// Both bounds are inclusive, and min greater than max yields 0.
    /// </summary>
    public int GetXPositionInRange(float min, float max)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.Position.x <= max && kill.Position.x >= min)
                count++;
        }
        return count;
    }

    public int GetXPositionInRange(int unitId, float min, float max)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.Id == unitId && kill.Position.x <= max && kill.Position.x >= min)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Strictly greater, unlike the inclusive long-shot test in GameSessionStatistics. A kill at
    /// exactly LongThrowDistance is a long shot but is excluded by GetGreaterThanDistance at that
    /// distance.
    /// </summary>
    public int GetGreaterThanDistance(float distance)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            if (kills[i].ThrowDistance > distance)
                count++;
        }
        return count;
    }

    public int GetGreaterThanDistance(int unitId, float distance)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.Id == unitId && kill.ThrowDistance > distance)
                count++;
        }
        return count;
    }

    public int GetUnitCount(int unitId)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            if (kills[i].Id == unitId)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Passing false counts this unit's kills that were not long shots.
    /// </summary>
    public int GetUnitCount(int unitId, bool isLongshot)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.Id == unitId && kill.IsLongshot == isLongshot)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Uses the flag stored at kill time, not the distances.
    /// </summary>
    public int GetLongshot()
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            if (kills[i].IsLongshot)
                count++;
        }
        return count;
    }

    public int GetElementCount(EElementType type)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            if (kills[i].HasElement(type))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Both conditions must hold, so false counts matching-element kills that were not long shots.
    /// </summary>
    public int GetElementCount(EElementType type, bool longshot)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.IsLongshot == longshot && kill.HasElement(type))
                count++;
        }
        return count;
    }

    public int GetElementCount(int unitId, EElementType type)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.Id == unitId && kill.HasElement(type))
               count++;
        }
        return count;
    }

    public int GetElementCount(int unitId, EElementType type, bool longshot)
    {
        int count = 0;
        for (int i = 0; i < kills.Count; i++)
        {
            Kill kill = kills[i];
            if (kill.Id == unitId && kill.IsLongshot == longshot && kill.HasElement(type))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Keeps the list capacity and any onKillAdded subscribers.
    /// </summary>
    public void Clear()
    {
        kills.Clear();
    }

}
