/*
 * Shows a beam at the player's position that grows in with a bounce tween and fades in through a
 * per-instance copy of a shared material, and on deactivation shrinks and fades out before hiding.
 * A scrolling shader value advances on every level update while the object exists. Activate
 * signals completion immediately, so the beam stays visible until Deactivate or Reset is called.
 */
using System.Collections;

using UnityEngine;

public class PAOBeam : PowerAssetObject
{
    [SerializeField]
    [Header("Target")]
    private Transform target;

    [SerializeField]
    [Header("Shared Material")]
    private Material sharedMaterial;

    /// <summary>
    /// This copy is made from sharedMaterial so that the fade and scroll values affect only this
    /// beam; OnDestroy destroys it.
    /// </summary>
    private Material material;

    private int propertyIdFade;
    private int propertyIdValue;
    private float scrollingValue;

    [SerializeField]
    [Header("Animation")]
    private float animationTime = 0.5f;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField]
    private float speed = 1.0f;

    private Vector3 startScale = Vector3.zero;

    private void Awake()
    {
        // The scale set in the editor is taken as the beam's full size, and the tweens always
        // animate only the x axis between 0 and this value.
        startScale = target.localScale;

        material = new Material(sharedMaterial);
        target.GetComponent<Renderer>().sharedMaterial = material;

        propertyIdFade = Shader.PropertyToID("_ScrollingFade");
        propertyIdValue = Shader.PropertyToID("_ScrollingValue");

        // The object is marked ready in Awake, since nothing needs to load.
        _isReady = true;
        Reset();
        LevelController.onUpdate += OnUpdate;
    }

    private void OnDestroy()
    {
        Destroy(material);
        LevelController.onUpdate -= OnUpdate;
    }

    private void OnUpdate(float dt, float timeScale)
    {
        scrollingValue += dt * speed;
        // The scroll value wraps within [0, 2); for example, 1.9 plus 0.3 becomes 0.2.
        scrollingValue %= 2;

        if (material != null)
        {
            material.SetFloat(propertyIdValue, scrollingValue);
        }
    }

    public override void Activate()
    {
        base.Activate();
        Reset();
        target.gameObject.SetActive(true);

        UnitController player = MonoSingleton<Game>.Instance.GetPlayer(0);
        // The beam is placed at the player's position plus the configured offset, with the
        // offset's z taken as 0.
        target.transform.position = player.transform.position + (Vector3)offset;

        GoTweenConfig tween = new GoTweenConfig();
        tween.scale(startScale);
        tween.setEaseType(GoEaseType.BounceOut);

        // Any grow or shrink tween still running is killed first, so the two never fight over the
        // scale.
        Go.killAllTweensWithTarget(target);
        Go.to(target, animationTime, tween);

        StopAllCoroutines();
        StartCoroutine(DoFadeMaterial(true));

        if (onCompleted != null)
            onCompleted();
    }

    public override void ActivateOnTarget(UnitController controller)
    {
        base.ActivateOnTarget(controller);

        if (onCompleted != null)
            onCompleted();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        GoTweenConfig tween = new GoTweenConfig();
        tween.scale(new Vector3(0.0f, startScale.y, startScale.z));
        tween.setEaseType(GoEaseType.BounceOut);

        Go.killAllTweensWithTarget(target);
        Go.to(target, animationTime, tween);

        StopAllCoroutines();

        // Unity cannot start a coroutine on an inactive object, so when the object is inactive the
        // fade-out and the final hide are skipped.
        if (gameObject.activeSelf)
            StartCoroutine(DoFadeMaterial(false));
    }

    private IEnumerator DoFadeMaterial(bool fadeIn)
    {
        float time = 0.0f;
        // The fade runs in real frame time: with animationTime 0.5, the multiplier is 2, so the
        // fade value reaches 1 after about half a second, matching the tween.
        float multiplier = 1.0f / animationTime;

        while (time < 1.0f)
        {
            time += Time.deltaTime * multiplier;
            material.SetFloat(propertyIdFade, fadeIn ? time : 1.0f - time);
            yield return null;
        }

        // Only a fade-out hides the beam; a fade-in leaves it visible.
        if (!fadeIn)
            target.gameObject.SetActive(false);

        yield return null; 
    }

    public override void Reset()
    {
        base.Reset();

        StopAllCoroutines();

        // Collapsing x to 0 and the fade to 0 puts the beam in the start state that Activate grows
        // from.
        target.localScale = new Vector3(0.0f, startScale.y, startScale.z);
        material.SetFloat(propertyIdFade, 0.0f);

        target.gameObject.SetActive(false);
    }
}
