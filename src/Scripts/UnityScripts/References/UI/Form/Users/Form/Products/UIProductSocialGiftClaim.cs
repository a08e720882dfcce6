/*
 * Friend-gift tile that shows who sent a gift, previews its contents in a chest and claims it
 * through GiftReward. SetProduct must run first: it stores the gift, builds product content from
 * the configured gift entry and sets the sender's name and picture. A click asks GiftReward to
 * collect. OnCollected keeps only results for this gift id and credits currency and energy on
 * success. It then runs DoGiftClaimed, which opens the chest, fades and collapses the row, frees
 * the picture and destroys the tile. SetVisible and SetInvisible load and release the sender's
 * picture as the tile scrolls in and out of view. Sprites built from friend textures belong to
 * this tile and are destroyed here; the default sprite never is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIProductSocialGiftClaim : UIProduct
{
    [SerializeField]
    [Header("UI Elements")]
    private Image profilePicture;
    [SerializeField]
    private Sprite defaultPicture;
    [SerializeField]
    private Text receivedGiftText;
    [SerializeField]
    private UIChest present;
    [SerializeField]
    private UIButtonBehaviour buttonBehaviour;
    /// <summary>
    /// Exposes the serialized row transform to callers.
    /// </summary>
    public RectTransform RtTransform
    {
        get
        {
            return _rtTransform;
        }
    }
    [SerializeField]
    private RectTransform _rtTransform;

    [Header("Animation")]
    [SerializeField]
    private float unitSize = 1.0f;
    [SerializeField]
    private UICanvasGroupModifier canvasGroupModifier;
    [SerializeField]
    private AnimationCurve widthAnimationCurve;
    [SerializeField]
    private float widthScaleDuration = 1.0f;
    [SerializeField]
    private LayoutElement claimLayoutElement;
    [SerializeField]
    private LayoutElement leftPaddingElement;
    [SerializeField]
    private LayoutElement rightPaddingElement;

    [Header("Localization")]
    [SerializeField]
    [PALocalization]
    private string recievedGiftKey;

    private bool _isClaimed;
    public bool IsClaimed
    {
        get
        {
            return _isClaimed;
        }
    }
    private GiftProduct _gift;
    public GiftProduct Gift
    {
        get
        {
            return _gift;
        }
    }
    /// <summary>
    /// True when the friend's texture was already loaded before this tile used it; SetInvisible
    /// then leaves the friend's image loaded instead of disposing it.
    /// </summary>
    private bool _imageLoadedInMap = false;
    public bool ImageLoadedInMap
    {
        get
        {
            return _imageLoadedInMap;
        }
        set
        {
            _imageLoadedInMap = value;
        }
    }
    /// <summary>
    /// Raised right after a collect request is sent, before GiftReward answers.
    /// </summary>
    public Action onGiftCollecting;

    protected override void Awake()
    {
        base.Awake();

        Subscribe();
        buttonBehaviour.onClicked += OnButtonBehaviourClicked;
    }

    void Start()
    {
        _content = new Data.ProductContent();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Only sprites built by SetPicture are destroyed; the shared default sprite is an asset
        // and must not be destroyed.
        if (profilePicture.sprite != null && profilePicture.sprite != defaultPicture)
            Destroy(profilePicture.sprite);
        Unsubscribe();
    }

    public void SetProduct(GiftProduct content)
    {
        _gift = content;

        // Gift
        Data.DailyProduct dailyProductContent = DataStorage.Configuration.GetGift(_gift.ItemId);
        _content = new Data.ProductContent();
        _content.currencySoftAmount = dailyProductContent.GetSoftCurrency();
        _content.energyAmount = dailyProductContent.GetEnergy();
        Data.DailyConsumable dailyConsumable = dailyProductContent.GetConsumable();

        // The chest gets -1 as consumable id and amount when the gift has no consumable; otherwise
        // only the first consumable is shown.
        if (present != null)
        {
            if (dailyProductContent.Consumables.Length > 0)
            {
                Data.Consumable consumable = DataStorage.Consumables.Get(dailyProductContent.Consumables[0].Id);
                present.Setup(_content.currencySoftAmount, _content.currencyHardAmount, _content.energyAmount, consumable.Id, dailyConsumable.GetAmount(), consumable.Name);
            }
            else
                present.Setup(_content.currencySoftAmount, _content.currencyHardAmount, _content.energyAmount, -1, -1, string.Empty);
        }

        if (!Localization.TryGet(recievedGiftKey, out string recievedGiftText))
            recievedGiftText = recievedGiftKey;

        Friends.Friend friend = Friends.Instance.List.GetFriend(_gift.From);
        // The sender's name and the localized text are joined with a space and uppercased as one
        // string.
        this.receivedGiftText.text = (friend.Name + " " + recievedGiftText).ToUpper();

        // Marks the image as one the friend list already had, so SetInvisible will not dispose it.
        if (friend.Texture != null)
            _imageLoadedInMap = true;
        SetSprite(friend);
    }

    public void SetVisible()
    {
        Friends.Friend friend = Friends.Instance.List.GetFriend(_gift.From);
        // Rebuilds only when the shown sprite no longer comes from the friend's current texture;
        // without a texture, a load is requested first and SetSprite falls back to the default
        // sprite if none is there yet.
        if (profilePicture.sprite != null && profilePicture.sprite.texture != friend.Texture)
        {
            if (friend.Texture == null)
            {
                friend.LoadImage();
            }

            SetSprite(friend);
        }
    }

    public void SetInvisible()
    {
        // Frees the generated sprite as the tile goes out of view; the friend's image is disposed
        // too, unless it was loaded before this tile used it.
        if (profilePicture.sprite != null && profilePicture.sprite != defaultPicture)
        {
            Sprite sprite = profilePicture.sprite;
            profilePicture.sprite = null;
            Destroy(sprite);

            if (_imageLoadedInMap)
                return;

            Friends.Friend friend = Friends.Instance.List.GetFriend(_gift.From);
            friend.Dispose();
        }
    }

    protected override void Subscribe()
    {
        base.Subscribe();

        if (GiftReward.Instance != null)
            GiftReward.Instance.onCollected += OnCollected;
    }
    protected override void Unsubscribe()
    {
        base.Unsubscribe();

        if (GiftReward.Instance != null)
            GiftReward.Instance.onCollected -= OnCollected;
    }

    void Update()
    {
        // Refills the picture when the sprite has been cleared, using the friend's texture if
        // present or else the default sprite.
        if (profilePicture.sprite != null)
            return;

        Friends.Friend friend = Friends.Instance.List.GetFriend(_gift.From);
        SetSprite(friend);
    }

    private void SetSprite(Friends.Friend friend)
    {
        if (friend.Texture != null)
        {
            SetPicture(friend.Texture);
        }
        else
        {
            profilePicture.sprite = defaultPicture;
        }
    }

    void SetPicture(Texture2D texture)
    {
        if (texture != null)
        {
            Vector2 meshSize = Vector2.one;
            Vector4 meshMargins = Vector4.zero;
            // CreateSquare returns the sprite plus a scale and an offset, which are applied to the
            // RectTransform so the picture keeps its square framing.
            Sprite sprite = SpriteUtility.CreateSquare(texture, unitSize, out meshMargins, out meshSize);

            // Set the sprite
            profilePicture.sprite = sprite;

            // Set the size and position visually 
            RectTransform rTransform = profilePicture.GetComponent<RectTransform>();
            rTransform.localScale = new Vector3(meshSize.x, meshSize.y, 1.0f);
            rTransform.localPosition = new Vector3(meshMargins.x, meshMargins.y, 0.0f);
        }
        else
        {
            profilePicture.sprite = defaultPicture;
        }
    }

    private void OnCollected(GiftReward.ERespons respons, long id)
    {
        if (id != _gift.Id)
            return;

        // Only a successful response marks the gift claimed and credits its soft currency and
        // energy locally.
        if (respons == GiftReward.ERespons.Success)
        {
            _isClaimed = true;

            Prefs.AddSoftCurrency(_gift.Product.GetSoftCurrency());
            Energy.Instance.AddEnergy(_gift.Product.GetEnergy(), false);
        }
        else if (respons == GiftReward.ERespons.AlreadyCollected)
        {
            // A gift collected earlier is removed at once, without the claim animation.
            onAvailabilityChanged?.Invoke(false, this);
            Destroy(gameObject);
        }

        // Success starts the claim animation; any other response is passed on as a failed
        // transaction.
        OnPurchaseProduct(respons == GiftReward.ERespons.Success);
    }

    protected override void OnClicked()
    {
        base.OnClicked();

        // Once the gift is claimed, further clicks send no new collect request.
        if (!_isClaimed)
        {
            GiftReward.Instance.Collect(_gift.Id);

            onGiftCollecting?.Invoke();
        }
    }

    void OnButtonBehaviourClicked(object[] objs)
    {
        OnClicked();
    }

    protected override void OnPurchaseProduct(bool success)
    {
        base.OnPurchaseProduct(success);

        if (success)
            StartCoroutine(DoGiftClaimed());
    }

    /// <summary>
    /// Runs the claim sequence in order: chest opening, fade-out, row collapse, then cleanup, with
    /// each step waiting for the one before.
    /// </summary>
    private IEnumerator DoGiftClaimed()
    {
        present.Open(false);
        yield return new WaitForSeconds(present.OpenDelay);

        if (canvasGroupModifier != null)
        {
            canvasGroupModifier.Go(false, false);

            while (canvasGroupModifier.IsAnimating)
                yield return null;
        }

        if (claimLayoutElement != null)
        {
            float progress = 0.0f;
            float claimInitialWidth = claimLayoutElement.preferredWidth;
            float leftInitialWidth = leftPaddingElement.preferredWidth;
            float rightInitialWidth = rightPaddingElement.preferredWidth;

            // Clearing the minimum width lets the layout shrink the row to its preferred width as
            // that falls toward zero.
            claimLayoutElement.minWidth = 0.0f;

            // Each frame adds deltaTime / widthScaleDuration to progress. With 0.5 s at 60 frames
            // per second that is about 0.033 a frame, so the collapse takes about 30 frames. The
            // curve turns progress into the lerp factor used for all three widths.
            while (progress <= 1.0f)
            {
                progress += Time.deltaTime / widthScaleDuration;
                float t = widthAnimationCurve.Evaluate(progress);

                claimLayoutElement.preferredWidth = Mathf.Lerp(claimInitialWidth, 0.0f, t);
                leftPaddingElement.preferredWidth = Mathf.Lerp(leftInitialWidth, 0.0f, t);
                rightPaddingElement.preferredWidth = Mathf.Lerp(rightInitialWidth, 0.0f, t);

                yield return null;
            }
        }

        // Frees the generated sprite before the object is destroyed.
        SetInvisible();

        if (Analytics.Instance != null)
        {
            Analytics.LogSocailGiftClaimed();
        }

        gameObject.SetActive(false);
        Destroy(gameObject);

        // Destroy takes effect at the end of the frame, so this call still runs and tells
        // listeners the gift is gone.
        onAvailabilityChanged?.Invoke(false, this);
    }
}
