/*
 * Temporarily swaps the player's weapon for a death axe: a fixed damage of 10, a timed Death
 * element, a replacement sprite on both the Spine attachment and the weapon renderer, and kill
 * statistics credited to the power. Setup loads the timing and preloads the effect. PostSetup
 * captures the weapon's original sprite, damage, ability flag and scales, and must run before
 * Activate or Reset, which use spriteRenderer. Activate starts a game-time timer that signals
 * completion and then calls Reset to restore the captured values. A size-stat listener keeps the
 * captured scales current while the power is alive.
 */
using System.Collections;

using UnityEngine;

public class PAODeathAxe : PowerAssetObject
{
	[SerializeField]
	[Header("Weapon")]
	private Sprite weaponSprite;

	[SerializeField]
	private float weaponEffectScale = 1.5f;

	private SpriteRenderer spriteRenderer;
	private WeaponEffect weaponEffect;

	/// <summary>
	/// These hold the weapon state captured in PostSetup, which Reset writes back after the power
	/// ends.
	/// </summary>
	private Sprite originalWeaponSprite;
	private int originalWeaponDamage;
	private float activationTime = 1.0f;
	private float originalWeaponScale = 1.0f;
	private float originalWeaponEffectScale = 1.0f;
	private bool originalWeaponAbility = true;

	private void OnDestroy()
	{
		// The game singleton can be gone during teardown, so unsubscribing is skipped in that
		// case.
		if (MonoSingleton<Game>.Instance == null)
			return;

		UnitController controller = MonoSingleton<Game>.Instance.GetPlayer(0);

		if (controller != null)
			controller.Stats.RemoveEvent(EUnitStat.AxeSize, OnWeaponSizeChanged);
	}

	public override IEnumerator Setup(Data.ConsumablePower consumable, int levelIndex)
	{
		yield return StartCoroutine(base.Setup(consumable, levelIndex));

		if (!MonoSingleton<Effects>.Instance.Has(EEffectType.DeathAxe))
		{
			yield return StartCoroutine(MonoSingleton<Effects>.Instance.Preload(EEffectType.DeathAxe)); 
		}

		// The "Time" field for this level sets how many seconds the axe stays active.
		activationTime = consumable.GetFieldValue("Time", levelIndex);
	}

	public override IEnumerator PostSetup()
	{
		UnitController controller = MonoSingleton<Game>.Instance.GetPlayer(0);

		if (controller == null)
		{
			yield break;
        }

		EIWeapon weapon = ((PlayerControls)controller.Controls).Weapon;

		spriteRenderer = weapon.Renderer as SpriteRenderer;
		originalWeaponSprite = spriteRenderer.sprite;

		// Only throwable weapons carry a WeaponEffect; otherwise weaponEffect stays null and the
		// effect steps in Activate and Reset are skipped.
		if (weapon is EIThrowableWeapon)
		{
			weaponEffect = ((EIThrowableWeapon)weapon).WeaponEffect;
		}

		originalWeaponDamage = weapon.Damage;
		originalWeaponAbility = weapon.AllowUnitAbilities;
		originalWeaponScale = controller.Stats.GetValue(EUnitStat.AxeSize);
		originalWeaponEffectScale = weapon.EffectScale;
		// The listener is removed in OnDestroy, so each PostSetup call adds one subscription that
		// lasts for the object's life.
		controller.Stats.AddEvent(EUnitStat.AxeSize, OnWeaponSizeChanged);
		yield return null;
    }

	public override void Activate()
	{
		base.Activate();
		// Stopping coroutines cancels any running timer, so a second activation restarts the
		// duration instead of stacking two timers.
		StopAllCoroutines();

		UnitController player = MonoSingleton<Game>.Instance.GetPlayer(0);
		EIWeapon weapon = player.Slots.Get(EEquipmentType.Weapon) as EIWeapon;

		if (weapon == null)
			return;

		weapon.SetDamage(10, false);
		weapon.AddTimedElement(EElementType.Death, activationTime);

		// Animator.DoUpdate is called with 0 before the sprite is attached, at the current game
		// time scale.
		player.Animator.DoUpdate(0f, GameTime.TimeScale);

		SpineSpriteAttacher attacher = player.GetComponentInChildren<SpineSpriteAttacher>();
		attacher.Clear();
		attacher.sprite = weaponSprite;
		attacher.Attach();
		attacher.SetScale(originalWeaponScale);

		// When the weapon is not held (for example, in flight), the new sprite is attached and
		// then detached again, so it is not left on the player.
		if (weapon.State != EIWeapon.EState.Held)
		{
			attacher.Detach();
        }

		spriteRenderer.sprite = weaponSprite;


		if (weaponEffect != null)
		{
			weaponEffect.SetScale(weaponEffectScale, false);
			weaponEffect.SetWeapon(weaponSprite);
			// The effect is first scaled by weaponEffectScale alone, then given the axe sprite,
			// and finally scaled by the current size stat times weaponEffectScale; with size 2 and
			// the default 1.5, that is 3.
			weaponEffect.SetScale(originalWeaponScale * weaponEffectScale);
		}

		// Reset unsubscribes this handler, so kills are credited to the Death power only while the
		// axe is active.
		weapon.onRedirectStatistics += OnRedirectStatistics;

		StartCoroutine(DoActivationTime(activationTime));
	}

	public override void ActivateOnTarget(UnitController controller)
	{
		base.ActivateOnTarget(controller);

		if (onCompleted != null)
			onCompleted();
	}

	private IEnumerator DoActivationTime(float time)
	{
		yield return StartCoroutine(WaitForSecondsGameTime.Go(activationTime));

		if (onCompleted != null)
			onCompleted();

		// Completion is signalled before Reset restores the original weapon.
		Reset();
    }

    private void OnWeaponSizeChanged(float value)
    {
		if (MonoSingleton<Game>.Instance == null)
			return;

		UnitController player = MonoSingleton<Game>.Instance.GetPlayer(0);

		if (player == null)
			return;
        EIWeapon weapon = ((PlayerControls)player.Controls).Weapon;
		// Both stored values track the size stat, so Reset restores the latest size rather than
		// the one captured in PostSetup; weapon EffectScale 1 and size 1.2 store 1.2.
		originalWeaponEffectScale = weapon.EffectScale * value;
		originalWeaponScale = value;
    }

	private void OnRedirectStatistics(UnitController controller)
	{
		MonoSingleton<Game>.Instance.Statistics.AddKillWithPower(EElementType.Death, (Vector2)controller.transform.position);
	}

	public override void Reset()
	{
		base.Reset();
		StopAllCoroutines();

		UnitController player = MonoSingleton<Game>.Instance.GetPlayer(0);
		EIWeapon weapon = player.Slots.Get(EEquipmentType.Weapon) as EIWeapon;

		if (weapon == null)
			return;

		SpineSpriteAttacher attacher = player.GetComponentInChildren<SpineSpriteAttacher>();
		attacher.Clear();
		attacher.sprite = originalWeaponSprite;
		attacher.Attach();
		attacher.SetScale(originalWeaponScale);

		if (weapon.State != EIWeapon.EState.Held)
		{
			attacher.Detach();
        }

		spriteRenderer.sprite = originalWeaponSprite;

		if (weaponEffect != null)
		{
			// The effect is scaled by the size stat fetched with false, given the original sprite
			// back, and then scaled to the stored original effect scale.
			weaponEffect.SetScale(player.Stats.GetValue(EUnitStat.AxeSize, false), false);
			weaponEffect.SetWeapon(originalWeaponSprite);
			weaponEffect.SetScale(originalWeaponEffectScale);
		}

		// The original damage and ability flag go back, and both temporary and timed elements are
		// cleared, which also removes the Death element added in Activate.
		weapon.SetDamage(originalWeaponDamage, originalWeaponAbility);
		weapon.ResetTemporaryElements();
		weapon.ResetTimedElements();
		weapon.onRedirectStatistics -= OnRedirectStatistics;
	}
}
