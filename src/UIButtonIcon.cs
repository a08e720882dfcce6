/*
 * Gives a Button's icon pressed feedback: pointer down greys the icon and moves it by offset,
 * while release or exit restores white and the original local position. Exit leaves btnPressed
 * set, so re-entering while still held reapplies the pressed look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class UIButtonIcon : MonoBehaviour,
    IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField]
    private RawImage icon;
    [SerializeField]
    private float offset;
    bool btnPressed;
    Vector3 origPos;
    /// <summary>
    /// Set on the first press; until then NormalState leaves the position alone rather than writing
    /// the default origPos.
    /// </summary>
    bool origPosSaved;

    #region UI Event Handlers

    public void OnPointerDown(PointerEventData eventData) {
        this.btnPressed = true;
        this.PressedState();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (this.btnPressed)
            this.PressedState();
    }

    public void OnPointerUp(PointerEventData eventData) {
        this.btnPressed = false;
        this.NormalState();
    }

    public void OnPointerExit(PointerEventData eventData) {
        this.NormalState();
    }

    #endregion UI Event Handlers

    #region Button States
    /// <summary>
    /// Restores the icon's normal colour and position.
    /// </summary>
    void NormalState() {
        this.icon.color = new Color(1f, 1f, 1f, 1f);
        if (this.origPosSaved)
            this.icon.gameObject.transform.localPosition = this.origPos;
    }
    /// <summary>
    /// Darkens the icon and shifts it by the offset.
    /// </summary>
    void PressedState() {
        this.icon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        if (!this.origPosSaved) {
            this.origPos = this.icon.gameObject.transform.localPosition;
            this.origPosSaved = true;
        }
        // Offset is added to the saved position, not the current one, so repeated enters never
        // stack: origPos.y 10 with offset -4 always gives 6.
        this.icon.gameObject.transform.localPosition = new Vector3(this.origPos.x, this.origPos.y + this.offset, this.origPos.z);
    }
    #endregion Button States

}
