/*
 * Extends the drop with two collect paths. Normally it shows a floating number, grants soft
 * currency or energy and plays a particle burst. When the game state is Won, it first flies the
 * visible drop toward the point given by GetTargetPosition, scaled by scaleCurve and drawn on a
 * raised sorting layer. The reward is granted only when the flight arrives. DoUpdateCollected
 * holds the pool return until both the flight and the particles have finished.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class DropItemAnimated : DropItem
{
    [Header("Type")]
    [SerializeField]
    private     EDropType       type = EDropType.SoftCurrency;

    [Header("Animation")]
    [SerializeField]
    private     float           animationDuration = 0.4f;
    [SerializeField]
    private     ParticleSystem  collectParticleSystem = null;
    [SerializeField]
    private     AnimationCurve  scaleCurve = null;
    [SerializeField]
    private     string          sortingLayer = "UI";
    [SerializeField]
    private     int             sortingOrder = 200;

    private     string          originalSortingLayer = string.Empty;
    private     int             originalSortingOrder = 0;
    private     float           durationAnimated = 0f;
    private     Vector3         animationTarget = new Vector3();
    private     Vector3         animationOriginPosition = new Vector3();
    private     bool            isAnimating = false;

    protected override void DoUpdateCollected(float dt)
    {
        // This check runs before the flight step. On the tick a flight ends, the particles started
        // by RegularCollect are already playing, so the return waits for them.
        if (!collectParticleSystem.isPlaying && !isAnimating)
        {
            base.DoUpdateCollected(dt);
        }
        if (isAnimating)
        {
            durationAnimated += dt;
            // factor reaches 1 after animationDuration seconds; 0.2 s into the default 0.4 s it is
            // 0.5. Vector3.Lerp clamps the position, while scaleCurve is evaluated at the raw
            // factor.
            float factor = durationAnimated / animationDuration;
            transform.position = Vector3.Lerp(animationOriginPosition, animationTarget, factor);
            float scale = scaleCurve.Evaluate(factor);
            transform.localScale = Vector3.one * scale;
            if (factor >= 1)
            {
                SetGraphicsSortingLayer(originalSortingLayer, originalSortingOrder);
                SetGraphicsVisibility(false);
                isAnimating = false;
                transform.localScale = Vector3.one;
                RegularCollect();
            }
        }
    }

    public override void Collect()
    {
        base.Collect();

        Game game = Game.Instance;
        // With no Game instance the regular path is used.
        if (game == null || game.Current != Game.EState.Won)
        {
            RegularCollect();
        }
        else {
            SpecialCollect();
        }
    }

    private void RegularCollect()
    {
        UIFormNumbers numbers = UIManager.Instance.GetForm<UIFormNumbers>();
        
        if (type == EDropType.SoftCurrency)
        {
            numbers.Set(UIFormNumbers.EType.SoftCurrency, transform.position, value, "+", string.Empty, null);
            Prefs.AddSoftCurrency(value);
        }
        else if (type == EDropType.Energy)
        {
            numbers.Set(UIFormNumbers.EType.Energy, transform.position, value, "+", string.Empty, null);
            if (Energy.Instance != null)
            {
                Energy.Instance.AddEnergy(value, false);
            }
        }
        collectParticleSystem.Play();
    }

    private void SpecialCollect()
    {
        SetGraphicsVisibility(true);
        SetShadowVisibility(false);
        isAnimating = true;
        durationAnimated = 0;
        animationTarget = GetTargetPosition();
        // Shifts the target down by yOffset so the lifted graphic, rather than the object's
        // origin, lands on it. z is set to 0.
        animationTarget = new Vector3(animationTarget.x, animationTarget.y - yOffset);
        animationOriginPosition = transform.position;
        // Saves the current sorting so the tick that ends the flight can restore it.
        originalSortingLayer = graphicsSpriteRenderer.sortingLayerName;
        originalSortingOrder = graphicsSpriteRenderer.sortingOrder;
        SetGraphicsSortingLayer(sortingLayer, sortingOrder);
    }

    protected virtual Vector3 GetTargetPosition()
    {
        // The base target is the world origin; subclasses return a UI anchor.
        return Vector3.zero;
    }
}
