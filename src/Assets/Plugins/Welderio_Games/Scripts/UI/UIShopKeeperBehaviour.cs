/*
 * Pops up a shopkeeper with a speech bubble after the character form reports new items, and hides
 * it after a delay or when tapped. OnFoundNewItems only sets a flag; Update turns it into a DoShow
 * coroutine once the object is active in the hierarchy. DoShow checks the previous scene and level
 * progress, waits until neither the main form nor the map blocks the view, then calls Show. Hiding
 * has two phases: DoHide triggers the animator and sets hideTime to the end of the hide clip, and
 * Update deactivates the parent once that time passes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIShopKeeperBehaviour : MonoBehaviour
{
    [Header("Animator")]
    [SerializeField] private Animator shopKeeperAnimator;
    [Header("UI Elements")]
    [SerializeField] private Text speechText;

    [Header("Modifiers")]
    [SerializeField] private UIModifier[] modifiers;

    [Header("Shopkeeper parent")]
    [SerializeField] private GameObject parent;

    [PALocalization]
    [Header("Localization")]
    [SerializeField] private string newItemsKey;
    [PALocalization]
    [SerializeField] private string firstShowKey;

    [Header("Input")]
    [SerializeField] private UIButton input;

    /// <summary>
    /// isShowing is a pending show request; isVisible means on screen; isHiding means a hide is
    /// under way. hideTime is the auto-hide deadline while visible and the end of the hide clip
    /// while hiding.
    /// </summary>
    private bool isShowing;
    private bool isVisible;
    private bool isHiding;
    private float hideTime;

    [SerializeField] private float showDelay = 2.0f;
    [SerializeField] private float hideDelay = 5.0f;

    void Start()
    {
        input.onClicked += OnClicked;
        parent.SetActive(false);

        UIFormCharacter form = MonoSingleton<UIManager>.Instance.GetForm<UIFormCharacter>();
        if(form != null)
        {
            form.onFoundNewItems += OnFoundNewItems;
        }
    }
    /// <summary>
    /// Returns to the hidden state; a DoShow in progress is dropped, because its request flag was
    /// already cleared.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();

        shopKeeperAnimator.StopPlayback();
        isVisible = false;
        isHiding = false;
        parent.SetActive(false);

        for(int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Reset(false);
        }
    }

    void OnDestroy()
    {
        // Skips unsubscribing when no UIManager instance is available.
        if (MonoSingleton<UIManager>.Instance == null)
        {
            return;
        }

        UIFormCharacter form = MonoSingleton<UIManager>.Instance.GetForm<UIFormCharacter>();
        if(form != null)
        {
            form.onFoundNewItems -= OnFoundNewItems;
        }
    }

    void Update()
    {
        if(isShowing && !isVisible && gameObject.activeInHierarchy)
        {
            // Cleared before the coroutine starts, so one request starts one DoShow. A request
            // that DoShow rejects is not retried.
            isShowing = false;
            Show(showDelay);
        }

        if(isVisible && !isHiding && Time.time >= hideTime)
        {
            // isHiding is set here because DoHide waits a frame before clearing isVisible; without
            // it this branch would fire again in that frame.
            isHiding = true;
            Hide();
        }
        else if(!isVisible && isHiding && Time.time >= hideTime)
        {
            shopKeeperAnimator.StopPlayback();
            isHiding = false;
            parent.SetActive(false);
        }
    }

    private void Show()
    {
        parent.SetActive(true);

        isVisible = true;
        isHiding = false;

        // play intro animation
        shopKeeperAnimator.SetTrigger("Show");

        PlayModifiers(false);

        hideTime = Time.time + hideDelay;

        string key = newItemsKey;

        // The first show ever uses firstShowKey, and the persisted flag makes every later show use
        // newItemsKey.
        if (!Prefs.GetHasShownShopCharacter())
        {
            Prefs.SetHasShownShopCharacter(true);
            key = firstShowKey;
        }

        string text;
        // Falls back to showing the raw key when no translation exists.
        if(!Localization.TryGet(key, out text))
        {
            text = key;
        }
        speechText.text = text;
    }
    private void Show(float delay)
    {
        StartCoroutine(DoShow(delay));
    }

    private void Hide()
    {
        StartCoroutine(DoHide());
    }

    private IEnumerator DoShow(float delay)
    {
        // only show in main game scene
        if(MonoSingleton<SceneChanger>.Instance != null && MonoSingleton<SceneChanger>.Instance.PreviousScene != EScene.Game)
        {
            yield break;
        }

        // wait until the level has been played
        int worldId = DataStorage.Configuration.WorldShopkeeperId;
        int levelId = DataStorage.Configuration.LevelShopkeeperId;
        if(!Prefs.GetHasPlayed(worldId, levelId))
        {
            yield break;
        }

        UIFormMain main = MonoSingleton<UIManager>.Instance.GetForm<UIFormMain>();

        bool notShown = true;

        // Waits while the main form is visible or the map is drawn over it, then waits the delay,
        // and starts over if the map is on top again.
        while(notShown)
        {
            while (main.IsVisible || MonoSingleton<UIManager>.Instance.IsRenderedAfter<UIFormMap>())
            {
                yield return null;
            }

            yield return new WaitForSeconds(delay);

            notShown = MonoSingleton<UIManager>.Instance.IsRenderedAfter<UIFormMap>();
        }        

        Show();
    }

    private IEnumerator DoHide()
    {
        shopKeeperAnimator.SetTrigger("Hide");

        // wait a frame for anim to initiate
        yield return null;

        // The current state one frame after the trigger is taken as the hide clip, and its length
        // sets when the parent is deactivated.
        AnimatorStateInfo info = shopKeeperAnimator.GetCurrentAnimatorStateInfo(0);
        hideTime = Time.time + info.length;

        isVisible = false;
        isHiding = true;

        PlayModifiers(true);
    }
    private void PlayModifiers(bool reverse = false)
    {
        for(int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Go(reverse);
        }
    }

    private void OnClicked(object[] objs)
    {
        // Taps are ignored unless the shopkeeper is visible.
        if (isVisible)
        {
            Hide();
        }
    }

    private void OnFoundNewItems()
    {
        isShowing = true;
    }
}
