/*
 * Gives a unit a drop ability that can spawn pooled items at its position when Drop runs. Setup
 * must run first: it casts the ability data and builds one pool per asset id, with a pre-made
 * object that is left inactive. Drop rolls the overall condition and then picks which items to
 * take from those pools by the drop mode. Pool ids come from GetPoolId, so Setup and DropItem
 * agree on the key for each asset.
 */
using UnityEngine;
using System.Collections;

public class AbilityControlDrop : AbilityControl
{
    [SerializeField] private Data.AbilityDrop ability;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));
        
        this.ability = (Data.AbilityDrop)ability;   // Cache ability with strong typing.

        Transform root = LevelController.Instance.transform;

        // Each asset gets its own pool keyed by GetPoolId, and an existing pool under that key is
        // reused rather than created again.
        for (int i = 0; i < this.ability.AssetIds.Length; i++)
        {
            int assetId = this.ability.AssetIds[i];
            int hashcode = GetPoolId(assetId);

            if (Pool.Has(hashcode))
                continue;

            // Get asset and instantiate.
            Data.Asset asset = DataStorage.Assets.Get(assetId);
            // The loaded asset is cast straight to GameObject, so each asset id must point at a
            // prefab.
            UnityEngine.Object assetObj = AssetLoader.Get(asset);
            GameObject prefab = (GameObject)assetObj;
            GameObject obj = Instantiate(prefab);
            obj.name = prefab.name;
            obj.transform.parent = root;

            // Create pool
            MonoPoolable poolable = obj.GetComponent<MonoPoolable>();

            // Prefabs without a MonoPoolable get one added here, so any prefab can be pooled.
            if (poolable == null)
            {
                poolable = obj.AddComponent<MonoPoolable>();
            }

            poolable.SetHashCode(hashcode);
            Pool.Create(poolable, 12);

            // Disable object
            obj.SetActive(false);
        }

        yield return null;
    }

    public override void Drop()
    {
        base.Drop();

        // Always skips the roll; otherwise Random.value in [0,1] is compared with ConditionChance,
        // so a chance of 0.25 drops on about one call in four.
        if(ability.Condition == Data.AbilityDrop.ECondition.Always || Random.value < ability.ConditionChance)
        {
            if (ability.Drop == Data.AbilityDrop.EDrop.All)
            {
                for (int i = 0; i < ability.AssetIds.Length; i++)
                {
                    DropItem(i);
                }
            }
            else if (ability.Drop == Data.AbilityDrop.EDrop.AllRandom)
            {
                // AllRandom rolls each item on its own against DropChance, so anywhere from none
                // to all of them may drop.
                for (int i = 0; i < ability.AssetIds.Length; i++)
                {
                    if (Random.value < ability.DropChance)
                    {
                        DropItem(i);
                    }
                }
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so this picks one valid index;
                // with no asset ids it returns 0, which DropItem's range check rejects.
                DropItem(Random.Range(0, ability.AssetIds.Length));
            }
        }
    }

    private void DropItem(int index)
    {
        // Guards indexes past the end, including the empty-array case from the single-pick mode.
        if (ability.AssetIds.Length <= index)
        {
            return;
        }

        int poolId = GetPoolId(ability.AssetIds[index]);
        MonoPoolable poolObj = (MonoPoolable)Pool.Get(poolId);

        // Pool.Get can return null, and in that case nothing is placed.
        if(poolObj != null)
        {
            poolObj.transform.position = transform.position;
        }
    }

    public static int GetPoolId(int assetId)
    {
        // Shifts asset ids into a separate key range; asset 5 maps to pool id 2053.
        return 2048 + assetId;
    }

    public override void Reset()
    {
        base.Reset();
        isEnabled = ability.IsEnabled;
    }    
}
