/*
 * Fills one end-of-game objective row with description text, a success or failure icon and a white
 * background, and hands this row and its objective to the attached UIButton as parameters so that
 * a click can identify them.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button), typeof(UIButton))]
public class UIEndGameObjective : MonoBehaviour
{
    [SerializeField, Header("Objective")]
    private Text    text;
    [SerializeField] Image   background;
    [SerializeField] Image   successIcon;
    [SerializeField] Image   unsuccessfulIcon;
    [SerializeField, Header("Button")]
    private UIButton    _button;

    public UIButton Button { get { return _button; } }

    public void Setup(Data.Objective objective, bool showSuccessIcon, bool allowInput)
    {
        text.text = objective.GetDescription(true);
        // Both icons stay hidden when showSuccessIcon is false. Otherwise exactly one shows: the
        // success icon when the objective is fulfilled or already collected, the failure icon in
        // every other case.
        successIcon.gameObject.SetActive(showSuccessIcon && (objective.IsFulfilled() || objective.IsCollected));
        unsuccessfulIcon.gameObject.SetActive(showSuccessIcon && !objective.IsFulfilled() && !objective.IsCollected);

        _button.SetParameters(this, objective);
        _button.GetComponent<Button>().interactable = allowInput;

        SetBackgroundColor(Color.white);
    }

    public void SetButtonEnabled(bool enable)
    {
        _button.interactable = enable;
    }

    public void SetBackgroundColor(Color color)
    {
        background.color = color;
    }

    public void SetAsCollected()
    {
    }
}
