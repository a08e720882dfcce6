/*
 * Consumable backed by a spawned PowerAsset. Setup instantiates the asset under the loader and
 * runs the asset's own setup with the skill level. PostSetup comes next, Apply activates the
 * asset, Restart resets it, and Clear detaches and forgets it. When the asset reports completion,
 * onStateChanged is raised with false, closing the true raised by Apply.
 */
using System.Collections;
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class ConsumablePower : Consumable
	{
		#region Fields
		[Header("Element")]
		[PANote("Fields: Count, Time")]
		[SerializeField]
		private EElementType _elementType;

		[SerializeField, Header("Shake")]
		protected bool _hasScreenShake = false;
		[Header("Assets")]
		[SerializeField]
		private int _assetId = -1;
		[SerializeField]
		protected float _shakeModifier = 0.5f;

		[SerializeField]
		protected float duration = 0.5f;
		[SerializeField]
		protected Vector2 direction = new Vector2();

		[SerializeField, Header("Cloud")]
		private Color _cloudColor = Color.white;

		[SerializeField, Header("Weapon")]
		private EElementType _weaponElementType = EElementType.Lightning;

		/// <summary>
		/// Set in Setup and cleared in Clear; Apply and Restart do nothing while it is null.
		/// </summary>
		private PowerAsset powerAsset;
		#endregion

		#region Accessors
		public EElementType ElementType
		{
			get { return _elementType; }
		}

		public Color CloudColor
		{
			get
			{
				return _cloudColor;
			}
		}

		public EElementType WeaponElementType
		{
			get
			{
				return _weaponElementType;
			}
		}

		public int AssetId
		{
			get
			{
				return _assetId;
			}
		}

		public bool ShouldShake
		{
			get { return _hasScreenShake; }
		}

		public float AdditionalModifier
		{
			get { return _shakeModifier; }
		}

		public float Duration
		{
			get { return duration; }
		}

		public Vector2 Direction
		{
			get { return direction; }
		}
		#endregion

		#region Methods
		public override void Apply()
		{
			base.Apply();

			// Unity's bool test on an object is false for a destroyed object as well as for null.
			if (powerAsset)
			{
				powerAsset.Activate();
			}
		}

		/// <summary>
		/// Targets one unit and, unlike the override, raises no state change.
		/// </summary>
		public void Apply(UnitController controller)
		{
			if (powerAsset != null)
			{
				powerAsset.ActivateOnTarget(controller);
			}
		}

		public override IEnumerator Setup(ConsumableLoader loader)
		{
			var asset = DataStorage.Assets.Get(_assetId);
			var assetObj = AssetLoader.Get(asset);
			var obj = (GameObject)Object.Instantiate(assetObj);
			obj.name = assetObj.name;
			obj.transform.parent = loader.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;

			powerAsset = obj.GetComponent<PowerAsset>();
			// Subscribed here and removed in Clear, so a Setup after a Clear subscribes on a fresh
			// instance.
			powerAsset.onCompleted += OnPowerCompleted;
			yield return loader.StartCoroutine(powerAsset.Setup(this, GetSkillLevel()));
		}

		public override IEnumerator PostSetup(ConsumableLoader loader)
		{
			if (powerAsset == null)
			{
				yield break;
			}
			yield return loader.StartCoroutine(powerAsset.PostSetup());
		}

		public override void Restart()
		{
			base.Restart();
			if (powerAsset != null)
			{
				powerAsset.Reset();
			}
		}

		public override void Clear()
		{
			base.Clear();

			if (powerAsset != null)
			{
				powerAsset.onCompleted -= OnPowerCompleted;
			}

			// After this, Setup must run again before Apply has an asset to activate.
			powerAsset = null;
		}

		private void OnPowerCompleted()
		{
			if (onStateChanged != null)
			{
				onStateChanged(false);
			}
		}
		#endregion
	}
}
