/*
 * Slides an enemy icon to a target local position with a smoothstepped tween; calling Show again
 * restarts the slide from wherever the icon currently is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class UIEnemyIcon : MonoBehaviour
{
    [SerializeField]
    [Header("Animation")]
    private float animationSpeed = 2f;

    public bool IsAnimating { get; private set; }

    public void Show(Vector2 targetPosition)
    {
        StopAllCoroutines();
        StartCoroutine(DoShow(targetPosition));
    }

    IEnumerator DoShow(Vector2 targetPosition)
    {
        IsAnimating = true;
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 from = rt.localPosition;
        float time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime * animationSpeed;
            rt.localPosition = Vector2.Lerp(from, targetPosition, Mathf.SmoothStep(0f, 1f, time));
            yield return null;
            // IsAnimating turns false once progress reaches 0.8, a little before the slide
            // actually ends.
            IsAnimating = time < 0.8f;
        }
        yield return null;
    }
}
