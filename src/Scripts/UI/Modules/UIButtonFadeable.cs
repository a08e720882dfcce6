/*
 * Fades a button's chosen graphics together with its Shadow effect. One overload sets an alpha
 * directly; the other advances two stored progress values by a time step and reads both alphas
 * from fadeCurve.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIButtonFadeable : UIButtonBehaviour
{
    [Header("Shadow")]
    [SerializeField] private Shadow shadow;
#pragma warning disable 0414
    [SerializeField] private AnimationCurve fadeCurve;
    private float progress;
    private float shadowProgress;
#pragma warning restore 0414

    [SerializeField] private float fadeFactor = 1f;
    [SerializeField] private Graphic[] fadeableGraphics = new Graphic[0];

    public Color GetColor { get { return graphics[0].color; } }

    public void SetAlpha(float alpha, bool increasing)
    {
        alpha = Mathf.Clamp01(alpha);
        for (int i = 0; i < fadeableGraphics.Length; i++)
        {
            var graphic = fadeableGraphics[i];
            var c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }

        // Shadow alpha is scaled by 2 − fadeFactor: a fadeFactor of 1 keeps it equal to the
        // graphics' alpha, and 1.5 halves it.
        var factor = 1f - (fadeFactor - 1f);
        var color =  shadow.effectColor;
        color.a = Mathf.Clamp01(alpha * factor);
        shadow.effectColor = color;
    }

    public void SetAlpha(float deltaTime)
    {
        // Shadow progress advances fadeFactor times as fast as the graphics' progress; both are
        // kept between calls and clamped to 0–1.
        shadowProgress = Mathf.Clamp01(shadowProgress + deltaTime * fadeFactor);
        progress = Mathf.Clamp01(progress + deltaTime);
        for (int i = 0; i < fadeableGraphics.Length; i++)
        {
            var graphic = fadeableGraphics[i];
            var c = graphic.color;
            c.a = Mathf.Clamp01(fadeCurve.Evaluate(progress));
            graphic.color = c;
        }

        var color = shadow.effectColor;
        color.a = Mathf.Clamp01(fadeCurve.Evaluate(shadowProgress));
        shadow.effectColor = color;
    }
}
