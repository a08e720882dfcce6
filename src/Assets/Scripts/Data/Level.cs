/*
 * Environment groups prop layers under a description, and Level holds a level's wave layers and
 * lane settings. The lane and speed properties use the level's own values only when custom options
 * are on; otherwise they fall back to the shared configuration, and the time scale falls back to
 * 1. The unit queries that take a WaveLayerInformation walk two levels of layers. First come the
 * wave layers it enables, then, inside each, the object layers enabled by the information matched
 * to that wave layer's id, and then the wave objects in those object layers.
 */
using System.Collections;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class Environment : AData
    {
        [SerializeField]
        private string _description = string.Empty;

        [SerializeField]
        private PropLayer[] _layers = new PropLayer[0];

        public string Description => _description;
        public PropLayer[] Layers => _layers;

        /// <summary>
        /// A newly built environment starts with id -1.
        /// </summary>
        public Environment()
        {
            _id = -1;
        }
    }

    [System.Serializable]
    public class Level : AData
    {
        [SerializeField][Header("Options")]
        private bool _useCustomOptions = false;

        [SerializeField]
        private ELaneSpawnPosition _laneSpawnPosition;

        [SerializeField][Header("Description")]
        private string _description = string.Empty;

        [Header("Waves")]
        [SerializeField]
        private WaveLayer[] _waveLayers = new WaveLayer[0];

        [SerializeField]
        private int _laneCount = 6;
        [SerializeField]
        private float _laneXDistance = 1.26f;
        [SerializeField]
        private float _laneYDistance = 2.2f;
        [SerializeField]
        private float _laneYStartPosition = -8.2f;
        [SerializeField]
        private float _spawnMovementSpeed = 2.0f;
        [SerializeField]
        private float _timeScale = 1.0f;

        public string Description => _description;
        public WaveLayer[] WaveLayers => _waveLayers;

        public bool UseCustomOptions => _useCustomOptions;
        /// <summary>
        /// For example, with custom options off, a level serialized with 4 lanes still reports the
        /// configuration's lane count.
        /// </summary>
        public int LaneCount => _useCustomOptions ? _laneCount : DataStorage.Configuration.LaneCount;
        public float LaneXDistance => _useCustomOptions ? _laneXDistance : DataStorage.Configuration.LaneXDistance;
        public float LaneYDistance => _useCustomOptions ? _laneYDistance : DataStorage.Configuration.LaneYDistance;
        public ELaneSpawnPosition LaneSpawnPosition => _useCustomOptions ? _laneSpawnPosition : DataStorage.Configuration.LaneSpawnPosition;
        public float LaneYStartPosition => _useCustomOptions ? _laneYStartPosition : DataStorage.Configuration.LaneYStartPosition;
        public float SpawnMovementSpeed => _useCustomOptions ? _spawnMovementSpeed : DataStorage.Configuration.SpawnMovementSpeed;
        /// <summary>
        /// Unlike the other options there is no configuration fallback here; without custom options
        /// the time scale is 1.
        /// </summary>
        public float TimeScale => _useCustomOptions ? _timeScale : 1f;

        /// <summary>
        /// Sums the Count of each enabled object layer, which is the number of wave objects, not
        /// the number of distinct units.
        /// </summary>
        public int GetUnitCount(WaveLayerInformation information)
        {
            int unitCount = 0;
            Layer<WaveObjectLayer>[] layers = LayerUtility.GetAvailableLayers(_waveLayers, information.Information);
            foreach (Layer<WaveObjectLayer> layer in layers)
            {
                // The object-layer information is looked up by the wave layer's id, so each wave
                // layer is paired with the LayerInformation in ObjectLayers that carries the same
                // id.
                LayerInformation layerInformation = information.GetLayer(layer.Id);
                Layer<WaveObject>[] waveObjectLayers = LayerUtility.GetAvailableLayers(layer.Objects, layerInformation);
                for (int a = 0; a < waveObjectLayers.Length; a++)
                {
                    unitCount += waveObjectLayers[a].Count;
                }
            }
            return unitCount;
        }

        public int GetUnitCountFrom(WaveLayerInformation information, int index)
        {
            int unitCount = 0;
            Layer<WaveObjectLayer>[] layers = LayerUtility.GetAvailableLayers(_waveLayers, information.Information);
            // index counts positions in the filtered list of enabled wave layers, not in
            // _waveLayers. For example, with enabled layers [A, C] out of [A, B, C], index 1
            // counts from C onward and an index of 2 or more gives 0.
            while (index < layers.Length)
            {
                Layer<WaveObjectLayer> layer = layers[index];
                LayerInformation layerInformation = information.GetLayer(layer.Id);
                Layer<WaveObject>[] waveObjectLayers = LayerUtility.GetAvailableLayers(layer.Objects, layerInformation);
                for (int a = 0; a < waveObjectLayers.Length; a++)
                {
                    unitCount += waveObjectLayers[a].Count;
                }
                index++;
            }
            return unitCount;
        }

        /// <summary>
        /// Counts wave objects whose UnitId matches, so a unit placed three times across enabled
        /// layers gives 3.
        /// </summary>
        public int GetUnitCount(WaveLayerInformation information, int unitId)
        {
            int unitCount = 0;
            Layer<WaveObjectLayer>[] layers = LayerUtility.GetAvailableLayers(_waveLayers, information.Information);
            foreach (Layer<WaveObjectLayer> layer in layers)
            {
                LayerInformation layerInformation = information.GetLayer(layer.Id);
                Layer<WaveObject>[] waveObjectLayers = LayerUtility.GetAvailableLayers(layer.Objects, layerInformation);
                foreach (Layer<WaveObject> waveObjectLayer in waveObjectLayers)
                {
                    for (int a = 0; a < waveObjectLayer.Count; a++)
                    {
                        if (waveObjectLayer.Objects[a].UnitId == unitId)
                        {
                            unitCount++;
                        }
                    }
                }
            }
            return unitCount;
        }

        /// <summary>
        /// Does the same walk as the per-unit count but returns at the first match.
        /// </summary>
        public bool HasUnit(WaveLayerInformation information, int unitId)
        {
            Layer<WaveObjectLayer>[] layers = LayerUtility.GetAvailableLayers(_waveLayers, information.Information);
            foreach (Layer<WaveObjectLayer> layer in layers)
            {
                LayerInformation layerInformation = information.GetLayer(layer.Id);
                Layer<WaveObject>[] waveObjectLayers = LayerUtility.GetAvailableLayers(layer.Objects, layerInformation);
                foreach (Layer<WaveObject> waveObjectLayer in waveObjectLayers)
                {
                    for (int a = 0; a < waveObjectLayer.Count; a++)
                    {
                        if (waveObjectLayer.Objects[a].UnitId == unitId)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores every active flag and collects the unit ids from all wave and object layers, in
        /// first-seen order and without duplicates.
        /// </summary>
        public int[] GetUniqueUnits()
        {
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            for (int a = 0; a < _waveLayers.Length; a++)
            {
                WaveLayer waveLayer = _waveLayers[a];
                for (int b = 0; b < waveLayer.Count; b++)
                {
                    WaveObjectLayer waveObjectLayer = waveLayer.Objects[b];
                    for (int c = 0; c < waveObjectLayer.Count; c++)
                    {
                        WaveObject waveObject = waveObjectLayer.Objects[c];
                        // ArrayList.Contains compares boxed ints by value, so each id is stored
                        // once.
                        if (!result.Contains(waveObject.UnitId))
                        {
                            result.Add(waveObject.UnitId);
                        }
                    }
                }
            }

            // ToArray with typeof(int) unboxes into an int array; a level with no wave objects
            // gives an empty array.
            return (int[])result.ToArray(typeof(int));
        }

        /// <summary>
        /// Builds the same first-seen, duplicate-free list, restricted to the layers enabled by
        /// information.
        /// </summary>
        public int[] GetUniqueUnits(WaveLayerInformation information)
        {
            System.Collections.ArrayList result = new System.Collections.ArrayList();
            Layer<WaveObjectLayer>[] layers = LayerUtility.GetAvailableLayers(_waveLayers, information.Information);
            foreach (Layer<WaveObjectLayer> layer in layers)
            {
                LayerInformation layerInformation = information.GetLayer(layer.Id);
                Layer<WaveObject>[] waveObjectLayers = LayerUtility.GetAvailableLayers(layer.Objects, layerInformation);
                foreach (Layer<WaveObject> waveObjectLayer in waveObjectLayers)
                {
                    for (int a = 0; a < waveObjectLayer.Count; a++)
                    {
                        WaveObject waveObject = waveObjectLayer.Objects[a];
                        if (!result.Contains(waveObject.UnitId))
                        {
                            result.Add(waveObject.UnitId);
                        }
                    }
                }
            }

            return (int[])result.ToArray(typeof(int));
        }

        /// <summary>
        /// A newly built level starts with id -1.
        /// </summary>
        public Level()
        {
            _id = -1;
        }
    }
}
