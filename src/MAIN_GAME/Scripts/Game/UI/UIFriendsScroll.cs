/*
 * A toggleable row that shows a friend's name in upper case and, while on screen, a square-cropped
 * profile picture. Setup stores the friend id, SetVisible looks that friend up in the Friends list
 * to build the sprite, and SetInvisible releases it again. ImageLoadedInMap decides whether hiding
 * the row may also dispose the friend's image data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISelectableFriend : MonoBehaviour {

  #region Inspector Variables

  [SerializeField]
  [Header("Toggle")]
  private Toggle toggle = null;

  [SerializeField]
  [Header("UI")]
  private Image profilePicture = null;
  [SerializeField]
  private Texture2D defaultImage = null;
  [SerializeField]
  private Text nameText = null;
  [SerializeField]
  private RectTransform rtTransform = null;

  #endregion
  #region Public Getters
	public Toggle SelectedToggle { get { return toggle; } }
  public RectTransform RtTransform { get { return rtTransform; } }
  public long Id { get { return _id; } }
  public bool ImageLoadedInMap { get { return _imageLoadedInMap; } set { _imageLoadedInMap = value; } }
  #endregion
  #region Private Variables

  private long _id = -1;
  private bool _imageLoadedInMap = false;
  #endregion
  #region Public Functions

  /// <summary>
  /// Throws if name is null, because ToUpper is called on it.
  /// </summary>
  public void Setup(long id, string name, bool imageLoadedInMap) {
    _id = id;
    _imageLoadedInMap = imageLoadedInMap;
    nameText.text = name.ToUpper();
  }
  public void SetVisible() {
    Friends.Friend fdata = MonoSingleton<Friends>.Instance.List.GetFriend(_id);
    // Rebuilds the sprite only when there is none, when it shows the default image, or when it no
    // longer matches the friend's texture. Repeated calls with the same loaded texture do nothing.
    if (profilePicture.sprite == null || profilePicture.sprite.texture == defaultImage || profilePicture.sprite.texture != fdata.Texture) {
      fdata.LoadImage();
      Vector2 size = Vector2.one;
      Vector4 position = Vector4.zero;
      // Falls back to the default image when the friend's texture is still null after LoadImage.
      // The returned scale and offset crop the texture to a square.
      Sprite sprite = SpriteUtility.CreateSquare(fdata.Texture != null ? fdata.Texture : defaultImage, 1.0f, out position, out size);
      profilePicture.sprite = sprite;
      RectTransform rect = profilePicture.GetComponent<RectTransform>();
      rect.localScale = new Vector3(size.x, size.y, 1);
      rect.localPosition = new Vector3(position.x, position.y);
    }
  }
  public void SetInvisible() {
    if (profilePicture.sprite != null) {
      Sprite spr = profilePicture.sprite;
      // Destroys the sprite built in SetVisible; the texture itself is handled below.
      Destroy(spr);
      profilePicture.sprite = null;
      // When the image also belongs to the map, the friend data is kept alive and is not disposed.
      if (_imageLoadedInMap) { return; }
      Friends.Friend fdata = MonoSingleton<Friends>.Instance.List.GetFriend(_id);
      fdata.Dispose();
    }
  }
  #endregion
}
