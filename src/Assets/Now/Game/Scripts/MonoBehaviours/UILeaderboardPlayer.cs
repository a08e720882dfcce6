/*
 * Draws one leaderboard row with a name, a formatted score, an avatar and a background chosen by
 * row position, and animates the row into or out of its slot. Set fills everything in and places
 * the row at once. Show slides the row up 256 units from below, and Hide slides it 256 units down
 * and then destroys it. Avatars come from the Friends singleton, using either your own data or a
 * friend found by Id, and become square sprites that the row destroys when they are replaced or
 * when the row itself is destroyed.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class UILeaderboardPlayer : MonoBehaviour
{
    [SerializeField]
    [Header("Description")]
    private Text textName;
    [SerializeField]
    private Text textScore;
    [SerializeField] Text ptsText;
    [SerializeField]
    [Header("Position")]
    private Image imageIcon;
    [SerializeField]
    private RectTransform imageTransform;

    [SerializeField]
    [Header("Background")]
    private Transform topBackground;
    [SerializeField]
    private Transform middleBackground;
    [SerializeField]
    private Transform bottomBackground;
    [SerializeField]
    [Header("Icons")]
    private Sprite defaultIcon;

    [SerializeField]
    private Color playerColor;
    [SerializeField]
    private Color playerTextColor;
    [SerializeField]
    private Color otherPlayerTextColor;

    [SerializeField]
    [Header("Animation")]
    private float animationSpeed = 2f;

    /// <summary>
    /// Set when this row asked a friend's image to load, so Dispose knows it may release that
    /// image.
    /// </summary>
    private bool shouldUnload;

    /// <summary>
    /// Lets OnDisable finish a hide that was cut short, by destroying the row anyway.
    /// </summary>
    private bool isHiding;

    public int Points { get; private set; }

    public bool IsPlayer { get; private set; }

    public long Id { get; private set; }

    private void OnDestroy()
    {
        if (imageIcon.sprite != null
            && imageIcon.sprite != defaultIcon)
            Destroy(imageIcon.sprite);
    }

    void OnDisable()
    {
        // Disabling stops any slide, and a row that was in the middle of hiding is destroyed
        // rather than left in place.
        StopAllCoroutines();
        if (isHiding)
            Destroy(gameObject);
    }

    public void Set(int index, string name, int points, bool isPlayer, bool isSingleEntry = false, long id = -1)
    {
        Points = points;
        IsPlayer = isPlayer;
        Id = id;

        textName.text = name;
        // Formats with thousands separators, e.g. 12345 becomes 12,345.
        textScore.text = points.ToString("#,##0");

        // Your own row gets the highlight text colour, except when it is shown alone.
        Color color = isPlayer && !isSingleEntry ? playerTextColor : otherPlayerTextColor;
        textName.color = color;
        textScore.color = color;
        ptsText.color = color;

        SetBackground(index, isSingleEntry);
        SetPicture();
        // Placement here is immediate, so Set never animates; call Show afterwards to get a slide.
        Show(0, index, true);
    }

    public void Show(float delay, int index, bool isImmediate)
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Rows stack downward by their own height; e.g. height 80 and index 2 give y = -160.
        Vector2 finalPosition = new Vector2(0f, -rt.rect.height * index);

        // An inactive object cannot run coroutines, so in that case the row is placed directly.
        if (isImmediate || !gameObject.activeInHierarchy)
        {
            rt.anchoredPosition = finalPosition;
        }
        else
        {
            // The row starts 256 units below its slot and slides up after the delay.
            rt.anchoredPosition = finalPosition - new Vector2(0f, 256f);
            StartCoroutine(DoShow(delay, finalPosition));
        }
    }

    public void Hide(float delay, bool isImmediate)
    {
        if (isImmediate)
            Destroy(gameObject);
        else
            StartCoroutine(DoHide(delay));
    }

    IEnumerator DoShow(float delay, Vector2 position)
    {
        yield return new WaitForSeconds(delay);

        RectTransform rt = GetComponent<RectTransform>();
        Vector2 from = rt.anchoredPosition;
        float time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime * animationSpeed;
            rt.anchoredPosition = Vector2.Lerp(from, position, Mathf.SmoothStep(0f, 1f, time));
            yield return null;
        }
        yield return null;
    }

    IEnumerator DoHide(float delay)
    {
        isHiding = true;
        yield return new WaitForSeconds(delay);

        RectTransform rt = GetComponent<RectTransform>();
        Vector2 from = rt.anchoredPosition;
        Vector2 to = from - new Vector2(0f, 256f);
        float time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime * animationSpeed;
            rt.anchoredPosition = Vector2.Lerp(from, to, Mathf.SmoothStep(0f, 1f, time));
            yield return null;
        }

        Destroy(gameObject);
        yield return null;
    }

    public void SetBackground(int index, bool isSingleEntry)
    {
        if (isSingleEntry)
        {
            topBackground.gameObject.SetActive(true);
            middleBackground.gameObject.SetActive(false);
            bottomBackground.gameObject.SetActive(false);

            Image[] images = topBackground.GetComponentsInChildren<Image>();
            for (int i = 0; i < images.Length; ++i)
                images[i].color = Color.white;
            return;
        }

        topBackground.gameObject.SetActive(false);
        middleBackground.gameObject.SetActive(false);
        bottomBackground.gameObject.SetActive(false);

        GameObject goBackground = null;
        // Index 0 takes the top background and index 4 the bottom one; every other index,
        // including any above 4, takes the middle one.
        if (index == 0)
        {
            goBackground = topBackground.gameObject;
        }
        else if (index == 4)
        {
            goBackground = bottomBackground.gameObject;
        }
        else
        {
            goBackground = middleBackground.gameObject;
        }
        goBackground.SetActive(true);

        Image[] images2 = goBackground.transform.GetComponentsInChildren<Image>();
        // The highlight colour depends on IsPlayer, so Set must assign IsPlayer before this method
        // runs.
        if (IsPlayer)
        {
            for (int i = 0; i < images2.Length; ++i)
                images2[i].color = playerColor;
        }
        else
        {
            for (int i = 0; i < images2.Length; ++i)
                images2[i].color = Color.white;
        }
    }

    void SetPicture()
    {
        Sprite sprite = defaultIcon;
        Vector4 posOffset = Vector4.zero;
        Vector2 scale = Vector2.one;
        if (IsPlayer)
        {
            Friends.You you = MonoSingleton<Friends>.Instance.YourData;
            // Without data the method returns early and leaves the current sprite untouched.
            if (you == null)
                return;
            if (you.Texture == null)
                you.LoadImage();
            // If loading did not yet yield a texture, the default icon is used.
            if (you.Texture != null)
                sprite = SpriteUtility.CreateSquare(you.Texture, 1f, out posOffset, out scale);
        }
        else
        {
            Friends.Friend friend = MonoSingleton<Friends>.Instance.List.GetFriend(Id);
            if (friend == null)
                return;
            if (friend.Texture == null)
            {
                // The flag is set only when this row started the load, so a texture loaded
                // elsewhere is not released by Dispose.
                shouldUnload = true;
                friend.LoadImage();
            }
            if (friend.Texture != null)
                sprite = SpriteUtility.CreateSquare(friend.Texture, 1f, out posOffset, out scale);
        }

        SetSprite(sprite, posOffset, scale);
    }

    void SetSprite(Sprite sprite, Vector4 offset, Vector2 scale)
    {
        // Destroys the previously generated sprite, but never the shared default icon or the
        // sprite being assigned.
        if (imageIcon.sprite != null
            && imageIcon.sprite != defaultIcon
            && imageIcon.sprite != sprite)
            Destroy(imageIcon.sprite);
        imageIcon.sprite = sprite;
        // Applies the crop scale and offset returned by CreateSquare to the image's transform.
        imageTransform.localScale = new Vector3(scale.x, scale.y, 1f);
        imageTransform.localPosition = new Vector3(offset.x, offset.y, 0f);
    }

    public void Dispose()
    {
        // Your own data, and friends whose image was already loaded, are left alone.
        if (!IsPlayer && shouldUnload)
        {
            Friends.Friend friend = MonoSingleton<Friends>.Instance.List.GetFriend(Id);
            if (friend != null)
                friend.Dispose();
        }
    }

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
