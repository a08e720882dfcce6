/*
 * Gift shop that asks the gift service for received gifts and builds one claim entry per gift id
 * not already listed. Each new entry is placed in a horizontally scrolling content area. Claim
 * entries outside the masked view are made invisible, unless another entry from the same sender is
 * in view, and every scroll change repeats this check. A counter of gifts being opened keeps input
 * blocked until each one reports an availability change; a claim that reports unavailable is taken
 * out of the product array. Opening the form refreshes friend image flags and shows the fetching
 * message, and hiding it removes the product handlers.
 */
using System.Collections;
using UnityEngine;

public class UIFormShopSocialGifts : UIFormShop
{
    [SerializeField]
    [Header("Recievable Gifts")]
    private UIProductSocialGiftClaim _acceptGiftPrefab;
    [SerializeField]
    private RectTransform contentTransform;
    [SerializeField]
    private RectTransform maskTransform;
    [Header("UI")]
    [SerializeField]
    private UIHorizontalScrollRect scrollRect;

    [Header("Localization")]
    [SerializeField]
    [PALocalization]
    private string openingGiftKey;
    [SerializeField]
    [PALocalization]
    private string openingFailedKey;

    /// <summary>
    /// Number of gifts being opened. It goes up in OnGiftCollecting and down on each availability
    /// change, and input comes back once it drops below 1.
    /// </summary>
    private int giftCollecting;
    [SerializeField]
    private float giftListDelay = 0.5f;

    protected override void Awake()
    {
        base.Awake();

        // The handler is attached only if the gift singleton exists. The result of FetchGifts
        // arrives through OnReceivedList.
        var gift = MonoSingleton<GiftReward>.Instance;

        if (gift != null)
        {
            gift.onReceivedList += OnReceivedList;
            gift.FetchGifts();
        }

        scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        var gift = MonoSingleton<GiftReward>.Instance;

        if (gift != null)
            gift.onReceivedList -= OnReceivedList;
    }

    /// <summary>
    /// On success, an active object builds the list after a delay in a coroutine, because Unity
    /// can't start a coroutine on an inactive GameObject. An inactive object builds at once and
    /// skips UpdateProducts. On failure, only the overlay is cleared and input restored.
    /// </summary>
    private void OnReceivedList(bool success)
    {
        if (success)
        {
            if (gameObject.activeSelf)
                StartCoroutine(DoReceivedList());
            else
                UpdateReceivedList();
        }
        else
        {
            HideMessage();
            SetInputEnabled(true);
        }
    }

    /// <summary>
    /// Waits giftListDelay seconds, builds the list, then waits one frame, so the visibility check
    /// runs on the frame after the new entries were added.
    /// </summary>
    private IEnumerator DoReceivedList()
    {
        yield return new WaitForSeconds(giftListDelay);
        UpdateReceivedList();
        yield return null;
        UpdateProducts();
    }

    /// <summary>
    /// Gifts are matched to existing entries by Id. Only entries whose exact type is
    /// UIProductSocialGiftClaim count, so subclasses of it are skipped.
    /// </summary>
    private void UpdateReceivedList()
    {
        var gifts = MonoSingleton<GiftReward>.Instance.Gifts;

        // Only add the gifts we don't already have.
        for (int i = 0; i < gifts.Length; i++)
        {
            bool alreadyContains = false;

            for (int y = 0; y < products.Length; y++)
            {
                // Check to see if we already have this gift (based off id)
                if (products[y].GetType() != typeof(UIProductSocialGiftClaim))
                    continue;

                var claim = (UIProductSocialGiftClaim)products[y];

                if (claim.Gift.Id == gifts[i].Id)
                {
                    alreadyContains = true;
                    break;
                }
            }

            if (alreadyContains)
                continue;

            var product = Instantiate(_acceptGiftPrefab);

            // Add to products to listen for animations
            ArrayUtility.Add(ref products, product);

            // Set Product
            product.SetProduct(gifts[i]);

            // Parented to the scrolling content; the scale is reset to 1 after parenting.
            product.transform.SetParent(contentTransform);
            product.transform.localScale = Vector3.one;

            product.onGiftCollecting += OnGiftCollecting;
        }

        HideMessage();
        // Subscription runs after the new entries were appended, so they receive the click,
        // transaction and availability handlers.
        SubscribeToProducts();

        // Move back to the left
        scrollRect.SetTarget(0f);
    }

    /// <summary>
    /// Opening a gift shows the opening message and counts one more gift in progress.
    /// </summary>
    private void OnGiftCollecting()
    {
        SetMessage(openingGiftKey);
        giftCollecting++;
    }

    private void OnScrollRectValueChanged(Vector2 value)
    {
        UpdateProducts();
    }

    /// <summary>
    /// With v = |content width × 0.5 − content x|, an entry is out on the left when v &gt; |x| +
    /// width, and out on the right when |x| &gt; v + mask width. Example: content width 2000,
    /// content x 200 and mask 600 give v = 800. An entry at x 100 with width 150 is out left (800
    /// &gt; 250), one at x 1500 is out right (1500 &gt; 1400), and one at x 900 is shown.
    /// </summary>
    private void UpdateProducts()
    {
        for (int i = 0; i < products.Length; i++)
        {
            // Enable/Disable products depending if they're in view or not.
            if (products[i].GetType() != typeof(UIProductSocialGiftClaim))
                continue;

            var giftClaim = (UIProductSocialGiftClaim)products[i];
            var rt = giftClaim.RtTransform;

            // When it's off to the left
            bool outLeft = (Mathf.Abs(contentTransform.rect.width * 0.5f - contentTransform.anchoredPosition.x) > (Mathf.Abs(rt.anchoredPosition.x) + rt.rect.width));
            // When it's off to the right
            bool outRight = (Mathf.Abs(rt.anchoredPosition.x) > (Mathf.Abs(contentTransform.rect.width * 0.5f - contentTransform.anchoredPosition.x) + maskTransform.rect.width));

            if (outLeft || outRight)
            {
                // Check other products for same userId

                bool shown = false;
                // Looks for another claim from the same sender (Gift.From) that lies within view
                // under the strict opposite comparisons. If one is found, this entry keeps its
                // current state and is neither hidden nor shown.
                for (int y = 0; y < products.Length; y++)
                {
                    if (y == i || products[y].GetType() != typeof(UIProductSocialGiftClaim))
                        continue;

                    var secondGiftClaim = (UIProductSocialGiftClaim)products[y];
                    if (secondGiftClaim.Gift.From != giftClaim.Gift.From)
                        continue;

                    var rtSecond = secondGiftClaim.RtTransform;
                    bool outLeftSecond = (Mathf.Abs(contentTransform.rect.width * 0.5f - contentTransform.anchoredPosition.x) < (Mathf.Abs(rtSecond.anchoredPosition.x) + rtSecond.rect.width));
                    bool outRightSecond = (Mathf.Abs(rtSecond.anchoredPosition.x) < (Mathf.Abs(contentTransform.rect.width * 0.5f - contentTransform.anchoredPosition.x) + maskTransform.rect.width));

                    if (outLeftSecond && outRightSecond)
                    {
                        shown = true;
                        break;
                    }
                }

                if (!shown)
                    giftClaim.SetInvisible();
            }
            else
            {
                giftClaim.SetVisible();
            }
        }
    }

    /// <summary>
    /// The base is not called. A failed claim shows the failure key on the please-wait form and
    /// enables input. A successful claim leaves input blocked until OnProductAvailabilityChanged,
    /// while other product types always get input back.
    /// </summary>
    protected override void OnTransactionCompleted(bool success, UIProduct product)
    {
        HideMessage();

        if (product.GetType() == typeof(UIProductSocialGiftClaim))
        {
            if (!success)
            {
                var please = MonoSingleton<UIManager>.Instance.GetForm<UIFormPleaseWait>();
                please.ShowKey(openingFailedKey);
                SetInputEnabled(true);
            }
        }
        else
        {
            SetInputEnabled(true);
        }
    }

    protected override void OnProductAvailabilityChanged(bool availability, UIProduct product)
    {
        base.OnProductAvailabilityChanged(availability, product);

        // Availability is false if it was opened correctly.
        HideMessage();

        // Entries are taken out of the array only when they report unavailable.
        if (!availability)
        {
            if (ArrayUtility.Exists(products, product))
                ArrayUtility.Remove(ref products, product);
        }

        // Decremented on every availability change. Example: two gifts opening set the counter to
        // 2, the first change leaves it at 1 with input still blocked, and the second brings it to
        // 0 and enables input.
        giftCollecting--;

        if (giftCollecting < 1)
            SetInputEnabled(true);
    }

    /// <summary>
    /// At the end of the hide animation all claims are made invisible and the handlers removed. At
    /// the end of the show animation the gifts are fetched again and the view check is run.
    /// </summary>
    protected override void OnAnimationCompleted(bool visible)
    {
        base.OnAnimationCompleted(visible);

        if (!visible)
        {
            for (int i = 0; i < products.Length; i++)
            {
                if (products[i].GetType() != typeof(UIProductSocialGiftClaim))
                    continue;

                var claim = (UIProductSocialGiftClaim)products[i];
                claim.SetInvisible();
            }

            UnsubscribeFromProducts();
        }
        else
        {
            MonoSingleton<GiftReward>.Instance.FetchGifts();

            UpdateProducts();
        }
    }

    /// <summary>
    /// Opening scrolls back to the start and flags each claim whose sender's friend texture is
    /// already loaded. It then shows the fetching message, which UpdateReceivedList or a failed
    /// fetch clears, and runs the view check.
    /// </summary>
    public override void SetVisibility(bool visible, bool immediately = false)
    {
        base.SetVisibility(visible, immediately);

        if (visible)
        {
            scrollRect.SetTarget(0f);

            for (int i = 0; i < products.Length; i++)
            {
                // Update image loaded
                if (products[i].GetType() != typeof(UIProductSocialGiftClaim))
                    continue;

                var claim = (UIProductSocialGiftClaim)products[i];

                var friend = MonoSingleton<Friends>.Instance.List.GetFriend(claim.Gift.From);

                if (friend.Texture != null)
                    claim.ImageLoadedInMap = true;
            }

            SetFetchingMessage();
            UpdateProducts();
        }
        else
            UnsubscribeFromProducts();
    }
}
