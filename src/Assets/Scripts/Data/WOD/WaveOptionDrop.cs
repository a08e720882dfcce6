/*
 * Spawns item drops when units die during a wave. Ordinary elements are sampled and rolled on each
 * kill, while final elements are thrown once the wave loader reports no units left, spread in
 * rings around the last unit killed. PostSetup reads timing and distance from the configuration,
 * sets up every element and subscribes OnUnitKilled; Restart sets the elements up again without
 * resubscribing, and Clear clears them and removes the subscription. Merge pulls in elements of
 * types this option lacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class WaveOptionDrop : WaveOption
    {
        /// <summary>
        /// Pairs a final element with its rolled count so that sorting keeps the two together.
        /// </summary>
        struct Drop
        {
            public WODElement element;
            public int count;

            public Drop(WODElement element, int count)
            {
                this.element = element;
                this.count = count;
            }
        }

        [SerializeField]
        [Header("Elements")]
        WODElement[] elements = new WODElement[] { };

        [SerializeField]
        [Header("Final")]
        WODElement[] finalElements = new WODElement[] { };

        // configuration
        private float duration = 1.0f;
        /// <summary>
        /// These stay at 1 (0.1 for throwDelay) until PostSetup loads the configuration. duration
        /// times ordinary drops, finalDuration times final ones, and throwDelay caps each final
        /// item's random delay.
        /// </summary>
        private float finalDuration = 1.0f;
        private float throwDistance = 1.0f;
        private float throwDelay = 0.1f;

        public int DropCount
        {
            get { return elements.Length; }
        }

        public int FinalDropCount
        {
            get { return finalElements.Length; }
        }

        /// <summary>
        /// Only adds elements whose type is missing from this option's list as it was before the
        /// merge: if this has A and B and the other has B, C and C, the result is A, B, C, C.
        /// Elements are added by reference, and the final and non-final lists are merged
        /// separately.
        /// </summary>
        public override void Merge(WaveOption other)
        {
            base.Merge(other);
            WaveOptionDrop optionDrop = other as WaveOptionDrop;
            if (optionDrop == null) return;
            // non final
            ArrayList nonFinalElements = new ArrayList(elements);
            for (int i = 0; i < optionDrop.elements.Length; ++i)
            {
                WODElement e1 = optionDrop.elements[i];
                WODElement e2 = null;
                bool found = TryGetElement(elements, e1.Type, out e2);
                if (!found)
                {
                    nonFinalElements.Add(e1);
                }
            }
            elements = (WODElement[])nonFinalElements.ToArray(typeof(WODElement));
            // final
            ArrayList finalOnes = new ArrayList(finalElements);
            for (int i = 0; i < optionDrop.finalElements.Length; ++i)
            {
                WODElement e1 = optionDrop.finalElements[i];
                WODElement e2 = null;
                bool found = TryGetElement(finalElements, e1.Type, out e2);
                if (!found)
                {
                    finalOnes.Add(e1);
                }
            }
            finalElements = (WODElement[])finalOnes.ToArray(typeof(WODElement));
        }

        public override void PostSetup(WaveLoaded[] waves)
        {
            base.PostSetup(waves);
            Configuration configuration = DataStorage.Configuration;
            duration = configuration.ItemDropTime;
            finalDuration = configuration.ItemFinalDropTime;
            throwDistance = configuration.ItemDropDistance;
            throwDelay = configuration.ItemDropDelay;
            for (int i = 0; i < elements.Length; ++i)
            {
                elements[i].Setup(i, false);
            }
            for (int i = 0; i < finalElements.Length; ++i)
            {
                finalElements[i].Setup(i, true);
            }
            // Clear is the only place that removes this handler.
            MonoSingleton<Game>.Instance.Statistics.onUnitKilled += OnUnitKilled;
        }

        public void AddElement(WODElement element, bool isFinal)
        {
            if (isFinal)
            {
                ArrayUtility.Add(ref finalElements, element);
            }
            else
            {
                ArrayUtility.Add(ref elements, element);
            }
        }

        /// <summary>
        /// Searches only the non-final elements.
        /// </summary>
        public WODElement GetFirstElement(EDropType type)
        {
            for(int i = 0; i < elements.Length; ++i)
            {
                WODElement element = elements[i];
                if (element.Type == type)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Also limited to non-final elements; the local list shadows the field, hence
        /// this.elements.
        /// </summary>
        public WODElement[] GetElements(EDropType type)
        {
            ArrayList elements = new ArrayList();
            for (int i = 0; i < this.elements.Length; ++i)
            {
                WODElement element = this.elements[i];
                if (element.Type == type)
                {
                    elements.Add(element);
                }
            }
            return (WODElement[])elements.ToArray(typeof(WODElement));
        }

        /// <summary>
        /// Checks the remaining unit count on each kill; zero means the wave is cleared, so the
        /// final table is thrown instead of the ordinary drops.
        /// </summary>
        private void OnUnitKilled(UnitController controller)
        {
            int remaining = MonoSingleton<LevelController>.Instance.WaveLoader.GetUnitsRemaining();
            if(remaining == 0)
            {
                Drop[] drops = new Drop[finalElements.Length];
                for(int i = 0; i < drops.Length; ++i)
                {
                    WODElement element = finalElements[i];
                    int count = 0;
                    // Elements that already activated once get 0 and are skipped. Otherwise the
                    // count starts at Value: Random keeps it only if Evaluate passes, while Range
                    // and RangeOnce draw it from their bounds plus 1, because the integer
                    // Random.Range excludes its upper limit (minimum 2 and maximum 4 give 2, 3 or
                    // 4).
                    if (!element.HasActivatedOnce)
                    {
                        count = element.Value;
                        if (element.DistributionType == WODElement.EDistributionType.Random)
                        {
                            if (!element.Evaluate())
                            {
                                count = 0;
                            } 
                        } 
                        else if(element.DistributionType == WODElement.EDistributionType.Range)
                        {
                            count = UnityEngine.Random.Range(element.MinimumValue, element.MaximumValue + 1);
                        } 
                        else if(element.DistributionType == WODElement.EDistributionType.RangeOnce)
                        {
                            count = UnityEngine.Random.Range(element.MinimumOnceValue, element.MaximumOnceValue + 1);
                        }
                    }
                    drops[i] = new Drop(element, count);
                }
                // sort for ones that want to throw more items
                Array.Sort(drops, (Drop d0, Drop d1) => { return d0.count.CompareTo(d1.count); });
                // throw
                Vector3 axis = new Vector3(0.0f, 0.0f, 1.0f);
                Vector3 defaultDir = new Vector3(0.0f, 1.0f, 0.0f);
                // Counts drops that actually threw, so each one lands on a ring one throwDistance
                // further out.
                int dropPosCount = 0;
                for (int i = 0; i < drops.Length; ++i)
                {
                    Drop dropCase = drops[i];
                    if (dropCase.count == 0)
                    {
                        continue;
                    }
                    // The start angle is offset by the drop's sorted index, and its items are
                    // spaced evenly around the circle: a count of 3 starting at 90 degrees uses
                    // 90, 210 and 330. The angle only advances when Drops returned an item.
                    float angle = 90.0f + i * 12.5f;
                    float step = 360.0f / dropCase.count;
                    float distance = 0.0f;
                    // Only a lone item from the first throwing drop stays on the spot. Otherwise
                    // the distance is the ring number times throwDistance, so with throwDistance
                    // 1.5 the first throwing drop lands at 1.5 and the second at 3.
                    if (dropCase.count > 1 || dropPosCount > 0)
                    {
                        distance = (dropPosCount + 1) * throwDistance;
                    }
                    dropPosCount++;
                    for (int j = 0; j < dropCase.count; ++j)
                    {
                        DropItem dropItem = MonoSingleton<Drops>.Instance.Get(dropCase.element.Type);
                        if (dropItem != null)
                        {
                            Vector3 origin = controller.transform.position;
                            Vector3 direction = Quaternion.AngleAxis(angle, axis) * defaultDir;
                            Vector3 target = LevelUtility.GetTargetLevelPosition(origin, direction * distance);
                            dropItem.Setup(origin, target, dropCase.element.GetDropCount(), UnityEngine.Random.Range(0.0f, throwDelay), finalDuration);
                            angle += step;
                        }
                    }
                    // Runs once per drop that threw anything, even if Drops returned no item;
                    // zero-count drops never reach it.
                    dropCase.element.Next();
                }
            }
            else
            {
                Vector3 axis = new Vector3(0.0f, 0.0f, 1.0f);
                int dropPosCount = 0;
                for (int i = 0; i < elements.Length; ++i)
                {
                    WODElement element = elements[i];
                    // Every ordinary element records a sample on each kill before its roll,
                    // whether or not it drops.
                    element.AddSample();
                    if (element.Evaluate())
                    {
                        DropItem dropItem = MonoSingleton<Drops>.Instance.Get(element.Type);
                        if (dropItem != null)
                        {
                            Vector3 origin = controller.transform.position;
                            // Aims toward x = 0 from the kill position, then fans later drops out
                            // by 45 degrees each to a random side. The third successful drop on
                            // one kill turns 90 degrees up or down and lands 1 to 1.5 units away.
                            Vector3 direction = origin.x > 0 ? Vector3.left : Vector3.right;
                            float angle = dropPosCount * 45.0f;
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                angle = -angle;
                            }
                            direction = Quaternion.AngleAxis(angle, axis) * direction;
                            Vector3 target = LevelUtility.GetTargetLevelPosition(origin, direction * UnityEngine.Random.Range(1.0f, 1.5f));
                            dropItem.Setup(origin, target, element.GetDropCount(), 0.0f, duration);
                        }
                        // Next and the fan counter advance on a passed roll even when Drops has no
                        // item of that type.
                        element.Next();
                        dropPosCount++;
                    }
                }
            }
        }

        private bool TryGetElement(WODElement[] arr, EDropType key, out WODElement value)
        {
            for (int i = 0; i < arr.Length; ++i)
            {
                WODElement element = arr[i];
                if (element.Type == key)
                {
                    value = element;
                    return true;
                }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Re-runs Setup on every element with the same index and final flag as PostSetup, but
        /// keeps the configuration values and the existing subscription.
        /// </summary>
        public override void Restart(WaveLoaded[] waves)
        {
            base.Restart(waves);
            for (int i = 0; i < elements.Length; ++i)
            {
                elements[i].Setup(i, false);
            }
            for (int i = 0; i < finalElements.Length; ++i)
            {
                finalElements[i].Setup(i, true);
            }
        }

        /// <summary>
        /// The handler is only removed when a Game instance exists.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            for (int i = 0; i < elements.Length; ++i)
            {
                elements[i].Clear();
            }
            for (int i = 0; i < finalElements.Length; ++i)
            {
                finalElements[i].Clear();
            }
            if(MonoSingleton<Game>.Instance != null)
            {
                MonoSingleton<Game>.Instance.Statistics.onUnitKilled -= OnUnitKilled;
            }
        }
    }
}
