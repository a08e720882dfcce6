using UnityEngine;

/// <summary>
/// UI Form Gift. This displays a gift chest that grants its contents, i.e. currency, energy and items, when opened.
/// </summary>
public class UIFormGift : UIForm
{
	#region Unity fields
	/// <summary>
	/// Reference to child chest element.
	/// </summary>
    [Header("Chest"), SerializeField]
    private UIChest chest=null;

	/// <summary>
	/// Reference to ui button that can be clicked, while chests are visible. Tapping on the button opens the chest, or closes the form once opened.
	/// </summary>
    [SerializeField]
    private UIButton chestButton = null;

	/// <summary>
	/// Reference to ping-pong modifier for the chest. The chest scales up and down in size.
	/// </summary>
    [SerializeField]
    private UIPingPongModifier chestPingPong = null;

	/// <summary>
	/// Reference the one and only radiant emitter particle system. This emits particles that travel outwards.
	/// </summary>
    [Header("Particles"), SerializeField]
    private ParticleRadiantEmitter ps = null;

	/// <summary>
	/// Seconds the opened chest stays visible before the form hides.
	/// </summary>
	[Header("Hide Time"), SerializeField]
	private float hideTime = 4f;
	#endregion

	#region Data

	/// <summary>
	/// Has the player opened the chest already?
	/// </summary>
	bool isOpen = false;

	/// <summary>
	/// Is this form hiding right now?
	/// </summary>
	bool isHiding = false;

	/// <summary>
	/// Seconds passed since the chest was opened.
	/// </summary>
	float time;

	/// <summary>
	/// Amounts to be colleted at chest open time
	/// </summary>
	int softCurrency, hardCurrency, energy;
	/// <summary>
	/// -1 means no consumable; OnChestClicked skips the inventory grant for it.
	/// </summary>
	int consumableId = -1, consumableAmount;
	#endregion
	
	#region Initialization
	/// <summary>
	/// Add listeners.
	/// </summary>
    protected override void Awake()
    {
        base.Awake();
        chestButton.onClicked += OnChestClicked;
    }
	#endregion

    #region Lifecycle
    // Update is invoked once per frame.
    //
    // This simply is used to keep the display of the chest up for a few seconds at the same time as it is forcibly closed.
    void Update()
    {
        // The timer counts only after opening. isHiding makes the timed hide call
        // SetVisibility(false) once.
        if (isOpen && !isHiding) // Wait a few more seconds after user has managed to open the chest
        {
            time += Time.deltaTime;
            if (time > hideTime)
            {
                isHiding = true;
                this.SetVisibility(false);
            }
        }
    }
	#endregion

	#region Prizes
	/// <summary>
	/// Set prize amounts for the chest.
	/// 
	/// Indicate which ID are we opening, and set consumable amount.
	/// </summary>
    public void Setup(int soft, int hard, int energy, int consumableId, int consumableValue, string consumableName)
    {
		//Set chest data
        chest.Setup(soft, hard, energy, consumableId, consumableValue, consumableName);

		//Enable pingpong animation for the chest
        chestPingPong.SetPauseState(false);
        chestButton.interactable = true;
        // Resetting isOpen lets the form be reused for a new chest. time and isHiding are reset in
        // SetVisibility(true).
        isOpen = false;
        softCurrency = soft;
        hardCurrency = hard;
        this.energy = energy;
        this.consumableId = consumableId;
        consumableAmount = consumableValue;
    }
	#endregion

	#region Listeners
	/// <summary>
	/// Chest was clicked on. Either open or close.
	/// </summary>
	void OnChestClicked(object[] objs)
	{

		//If the chest is open, force hide this UI Form.
		if (isOpen)
		{
			isHiding=true;
			SetVisibility(false);
		}
		else
			//If chest is currently closed, open it.
		{
			chest.Open (false);
			chestPingPong.SetPauseState (false);

			// Set before granting, so the next tap closes the form instead of granting again.
			isOpen = true;

			if (softCurrency != 0)
				Prefs.AddSoftCurrency (softCurrency);

			if (hardCurrency != 0)
				Prefs.AddHardCurrency (hardCurrency);

			if (consumableId != -1)
				Prefs.AddInventoryItem (consumableId, consumableAmount);

			// Energy is skipped when no Energy instance exists.
			if (energy != 0 && Energy.Instance != null)
				Energy.Instance.AddEnergy (energy, true);
		}
	}

	/// <summary>
	/// Forward event to chest open
	/// </summary>
	public override void Close()
	{
		// Closing acts like a tap: the first call opens the chest and grants the prizes, the
		// second hides the form. Closing therefore never skips the prizes.
		OnChestClicked (null);
	}
	#endregion

	#region Visibility
	/// <summary>
	/// Show form. The chest should be visible after this.
	/// </summary>
	public override void SetVisibility (bool visible, bool immediately = false)
	{
		base.SetVisibility (visible, immediately);

		if (visible) {
			isHiding = false;
			// Restarts the auto-hide countdown for this showing.
			time = 0f;
			chest.SetVisibility (true);
			chestPingPong.SetPauseState (false);
			ps.Show ();
		} else {
			ps.Hide ();
		}
	}
	#endregion
}
