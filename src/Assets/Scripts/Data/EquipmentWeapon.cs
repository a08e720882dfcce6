/*
 * Adds the combat values shared by weapons to the base equipment data: damage, speed, size and
 * effect scale, and whether unit abilities are allowed. Each is a serialized value exposed
 * read-only, with defaults of 1 and true.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class EquipmentWeapon : Equipment
    {
        [SerializeField][Header("Effect Scale")]
        protected float _effectScale = 1.0f;

        [SerializeField][Header("Values")]
        protected int _damage = 1;

        [SerializeField]
        protected float _speed = 1f;

        [SerializeField]
        protected float _size = 1f;

        [SerializeField][Header("Unit Abilities")]
        protected bool _allowUnitAbilities = true;

        public float EffectScale => _effectScale;

        public int Damage => _damage;
        public float Speed => _speed;
        public float Size => _size;
        public bool AllowUnitAbilities => _allowUnitAbilities;
    }
}
