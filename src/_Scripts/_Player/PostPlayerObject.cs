/*
 * Builds the player's unit on this object from saved choices or given ids. It adds a
 * UnitController, waits for its setup, then loads and applies the outfit asset and re-attaches the
 * weapon sprites. _isLoading stays true from the start of Setup until every step has finished, so
 * other code can wait on it.
 */
using System.Collections;
using UnityEngine;

public class PostPlayerObject : PostLoadObject
{
    [SerializeField]
    [Header("Values")]
    private int _playerId;

    [SerializeField]
    private int _defaultUnitId = -1;

    [SerializeField]
    [Header("Initial Outfit Prefab")]
    private GameObject outfitPrefab;



    public int PlayerId
    {
        get { return _playerId; }
    }

    public int DefaultUnitId
    {
        get { return _defaultUnitId; }
    }

    public override IEnumerator Setup()
    {
        _isLoading = true;

        // The default unit id is the fallback for a player with no saved model.
        var unitId = Prefs.GetPlayerModel(_playerId, _defaultUnitId);

        var outfitId = Prefs.GetPlayerEquipment(_playerId, EEquipmentType.Outfit);

        var weaponId = Prefs.GetPlayerEquipment(_playerId, EEquipmentType.Weapon);

        yield return StartCoroutine(Setup(unitId, outfitId, weaponId));
    }

    public IEnumerator Setup(int unitId, int outfitId, int weaponId)
    {
        _isLoading = true;

        //Load unit
        var u = DataStorage.Units.Get(unitId);

        // The weapon is the unit's only equipment entry; the outfit is applied separately below.
        u.SetEquipment(new[] { weaponId });

        // Every call adds a new UnitController component to this object.
        var controller = gameObject.AddComponent<UnitController>();

        if (MonoSingleton<Game>.Instance != null)
        {
            //Allows for effects on player spawn
            MonoSingleton<Game>.Instance.AddPlayer(controller);
        }

        yield return StartCoroutine(controller.Setup(u));

        //Load outfit
        var e = DataStorage.Equipment.Get(outfitId);

        // Runs only after controller.Setup has finished.
        yield return StartCoroutine(DoSetOutfit(controller, e));

        controller.Animator.DoReset();

        //Hook weapons back up
        var sa = controller.GetComponentInChildren<SpineSpriteAttacher>();

        // Attach runs here on the attacher found among the controller's children, after
        // DoSetOutfit has already attached the one on the skeleton object.
        sa.Attach();

        _isLoading = false;
    }

    private IEnumerator DoSetOutfit(UnitController controller, Data.Equipment e)
    {
        //Updates outfit Component (Only loads one outfit at a time)
        var a = DataStorage.Assets.Get(e.AssetId);

        var request = AssetLoader.GetAsync(a);

        // The async load is polled once per frame until it reports done.
        while (!request.IsDone())
        {
            yield return null;
        }

        var skeletonAnimation = controller.GetComponentInChildren<SkeletonAnimation>();

        var outfit = request.Object as GameObject;

        var eiOutfit = outfit.GetComponent<EIOutfit>();

        eiOutfit.Setup(skeletonAnimation);

        // The previously loaded outfit is unloaded before being replaced, so only the latest stays
        // referenced.
        if(outfitPrefab != null) AssetLoader.Unload(outfitPrefab);

        outfitPrefab = outfit;

        //Hook weapons back up
        var sa = skeletonAnimation.GetComponent<SpineSpriteAttacher>();

        sa.Attach();

        yield return null;
    }
}
