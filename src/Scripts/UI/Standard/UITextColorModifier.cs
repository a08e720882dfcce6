/*
 * The color of the Text on this object blends from _from to _to along _curve. From, To and the
 * setters let callers read and change the ends at runtime. Reset applies the color for CurrentTime
 * at once, and without a Text nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextColorModifier : UIModifier
{
    [Header("Color")]
    [SerializeField]
    private Color _from = Color.white;
    [SerializeField]
    private Color _to = Color.white;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    private Text _text;

    public Color From { get { return _from; } }
    public Color To { get { return _to; } }

    public void SetFrom(Color c)
    {
        // New ends take effect on the next DoAnimation, for example through Reset.
        _from = c;
    }

    public void SetTo(Color c)
    {
        _to = c;
    }

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        if (_text == null)
            _text = GetComponent<Text>();
        if (_text != null)
            _text.color = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
    }
}
