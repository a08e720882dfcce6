/*
 * Placement data for one prop: the atlas and prop id to draw, its position, rotation and uniform
 * scale, a horizontal flip flag and an order value. All of these are serialized fields exposed
 * read-only, and the id inherited from AData is separate from PropId.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class Prop : AData
    {
        [SerializeField]
        private int _atlasId = 0;

        [SerializeField]
        private bool _flipX = false;

        [SerializeField]
        private int _order = 0;

        [SerializeField]
        private int _propId = -1;

        [SerializeField]
        private Vector3 _position = Vector3.zero;

        [SerializeField]
        private Quaternion _rotation = Quaternion.identity;

        [SerializeField]
        private float _scale = 1.0f;

        public int AtlasId => _atlasId;
        public int PropId => _propId;

        public Vector3 Position => _position;
        public Quaternion Rotation => _rotation;
        public float Scale => _scale;

        public bool FlipX => _flipX;
        public int Order => _order;
    }
}
