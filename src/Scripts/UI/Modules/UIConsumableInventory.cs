/*
 * Shows the inventory count of one consumable and flashes an active graphic for duration seconds
 * whenever the count changes. It subscribes to the consumable's change event in Start and removes
 * the handler in OnDestroy, looking the data up by consumableId each time. Reset returns to the
 * idle graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConsumableInventory : MonoBehaviour
{
    [SerializeField, Header("Identification")] private int consumableId;

    [Header("Text")]
    [SerializeField] private Text textCount;

    [Header("Graphics")]
    [SerializeField] private GameObject inactive;
    [SerializeField] private GameObject active;

    [Header("Animation")]
    [SerializeField] private float duration = 1.0f;

    bool isAnimating = false;
    float animationTime = 0.0f;

    private void Start()
    {
        var data = DataStorage.Consumables.Get(consumableId);

        data.onInventoryCountChanged += OnInventoryCountChanged;

        textCount.text = data.GetItems().ToString("#,##0");
        // A locked consumable hides the whole object.
        gameObject.SetActive(data.IsUnlocked());
    }

    private void OnDestroy()
    {
        var data = DataStorage.Consumables.Get(consumableId);

        data.onInventoryCountChanged -= OnInventoryCountChanged;
    }

    private void Update()
    {
        if (!isAnimating)
            return;

        animationTime += Time.deltaTime;
        if (animationTime > duration)
        {
            inactive.SetActive(true);
            active.SetActive(false);
            isAnimating = false;
        }
    }

    private void OnInventoryCountChanged(int count)
    {
        textCount.text = count.ToString("#,##0");

        // The flash starts only while the object is active in the hierarchy, since Update doesn't
        // run otherwise; each change restarts the timer.
        isAnimating = gameObject.activeInHierarchy;

        animationTime = 0;

        if (isAnimating)
        {
            inactive.SetActive(false);
            active.SetActive(true);
        }
    }

    public void Reset()
    {
        isAnimating = false;

        animationTime = 0;
        inactive.SetActive(true);
        active.SetActive(false);
    }
}
