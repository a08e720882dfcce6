/*
 * Extends weapon data with throw settings: throw distance, rotation speed, whether it returns to
 * the sender and the distance at which it snaps back, plus an optional effect asset given by a
 * flag and an asset id.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class EquipmentThrowableWeapon : EquipmentWeapon
    {
        [SerializeField]
        protected bool _returnToSender = false;

        [PAAsset]
        [SerializeField][Header("Effect")]
        protected bool _hasEffect;
        [SerializeField]
        protected int _effectAssetId;

        [SerializeField][Header("Throwable")]
        protected float _snapDistanceToSender = 0.3f;
        [SerializeField]
        protected float _throwDistance = 30.0f;
        [SerializeField]
        protected float _rotationSpeed = 1080.0f;

        public float SnapDistanceToSender => _snapDistanceToSender;
        public float ThrowDistance => _throwDistance;
        public bool ReturnToSender => _returnToSender;
        public float RotationSpeed => _rotationSpeed;
        public bool HasEffect => _hasEffect;
        public int EffectAssetId => _effectAssetId;
    }
}
