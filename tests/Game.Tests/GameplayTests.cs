using System.IO;
using UnityEngine;
using Xunit;

// Issue 5: units and weapons set up from data, driven through the first-commit classes.
[Collection("Host")]
public class GameplayTests
{
    const string Units = @"{""_units"":[
      {""_id"":1,""_assetId"":10,""_stats"":{""_values"":[{""_value"":1},{""_value"":1},{""_value"":1},{""_value"":1}]},
       ""_behaviour"":{""$type"":""Data.ControlBehaviourAi"",""_componentName"":""AiControls"",""_layer"":8,""_moveDirection"":{""x"":-1,""y"":0}}},
      {""_id"":2,""_assetId"":10,""_stats"":{""_values"":[{""_value"":1},{""_value"":10},{""_value"":1},{""_value"":0}]},
       ""_behaviour"":{""_componentName"":""Controls"",""_layer"":9},""_equipment"":[5]}]}";
    const string Assets = @"{""assets"":[{""_id"":10,""_path"":""Units/Goblin""},{""_id"":20,""_path"":""Weapons/Axe""}]}";
    const string Equipment = @"{""_equipment"":[{""$type"":""Data.EquipmentThrowableWeapon"",""_id"":5,""_type"":""Weapon"",""_assetId"":20,
      ""_componentType"":""EIThrowableWeapon"",""_returnToSender"":true,""_snapDistanceToSender"":0.3}]}";

    static void Start()
    {
        Host.Reset();
        Host.DataPath = Path.Combine(Path.GetTempPath(), "gameplay-tests");
        Directory.CreateDirectory(Path.Combine(Host.DataPath, "Data"));
        File.WriteAllText(Path.Combine(Host.DataPath, "Data", "UnitList.txt"), Units);
        File.WriteAllText(Path.Combine(Host.DataPath, "Data", "AssetList.txt"), Assets);
        File.WriteAllText(Path.Combine(Host.DataPath, "Data", "EquipmentList.txt"), Equipment);
        DataStorage.Load();
        GameTime.SetPlayState(EPlayState.Playing);
        GameTime.SetTimeScale(1f);

        // unit asset: Spine skeleton + animation controller, a trigger body reporting through EventCollider2D
        Host.RegisterPrefab("Units/Goblin", () => {
            var root = new GameObject("Goblin");
            root.AddComponent<SkeletonAnimation>();
            root.AddComponent<SpineAnimationController>();
            var body = new GameObject("Body");
            body.transform.parent = root.transform;
            body.AddComponent<BoxCollider2D>().isTrigger = true;
            body.AddComponent<EventCollider2D>();
            return root;
        });
        // weapon asset: the axe sprite and its collider, tagged Weapon
        Host.RegisterPrefab("Weapons/Axe", () => {
            var axe = new GameObject("Axe") { tag = "Weapon" };
            axe.AddComponent<SpriteRenderer>();
            axe.AddComponent<CircleCollider2D>().radius = 0.25f;
            return axe;
        });
    }

    static UnitController Spawn(int unitId)
    {
        var controller = new GameObject("Unit").AddComponent<UnitController>();
        controller.StartCoroutine(controller.Setup(DataStorage.Units.Get(unitId)));
        Host.Run(3);
        Assert.False(controller.IsLoading);
        return controller;
    }

    [Fact]
    public void PooledUnitHitByWeaponDiesAndIsCounted()
    {
        Start();
        Host.RegisterScene("GameplayLevel", () => {
            var level = new GameObject("Level");
            level.AddComponent<LevelController>();
            level.AddComponent<Game>();
            level.AddComponent<UIManager>();
        });
        Application.LoadLevel("GameplayLevel");
        Host.Run(1);

        UnitController original = Spawn(1);
        Pool.Create(original, 1);
        original.gameObject.SetActive(false);
        var unit = (UnitController)Pool.Get(1024 + 1);
        var ai = (AiControls)unit.Controls;
        Assert.NotSame(original, unit);
        Assert.Equal(AiControls.EState.Spawning, ai.State);

        // the level's start trigger makes it alive and hittable
        var start = new GameObject("StartTrigger") { tag = "LevelTrigger" };
        start.AddComponent<BoxCollider2D>().isTrigger = true;
        Host.Run(2);
        Assert.Equal(AiControls.EState.Alive, ai.State);
        Assert.False(unit.isMovementUserControlled);

        var weapon = new GameObject("Weapon") { tag = "Weapon" };
        weapon.AddComponent<EIWeapon>();
        weapon.GetComponent<Rigidbody2D>().gravityScale = 0;
        weapon.AddComponent<CircleCollider2D>();
        weapon.transform.position = unit.transform.position;
        Host.Run(2);

        Assert.Equal(AiControls.EState.Dead, ai.State);
        Assert.Equal(0f, unit.Stats.GetValue(EUnitStat.Life));
        Assert.Equal(1, Game.Instance.Statistics.TotalKilled.Value);

        // after its death time it goes back to the pool, reset
        Host.RunSeconds(2.5f);
        Assert.False(unit.gameObject.activeSelf);
        Assert.Equal(1f, unit.Stats.GetValue(EUnitStat.Life));
        Assert.Equal(AiControls.EState.Spawning, ai.State);
    }

    [Fact]
    public void ThrownAxeFollowsItsPointsAndReturnsToTheHero()
    {
        Start();
        UnitController hero = Spawn(2);
        var axe = (EIThrowableWeapon)hero.Slots.Get(EEquipmentType.Weapon);
        Assert.Equal(EIWeapon.EState.Held, axe.State);
        Assert.Same(hero, axe.Controller);

        axe.Throw(new[] { new Vector2(1, 0), new Vector2(4, 0), new Vector2(4, 2) });
        Assert.Equal(EIWeapon.EState.Thrown, axe.State);

        float maxX = 0, maxY = 0;
        for (int i = 0; i < 120 && axe.State != EIWeapon.EState.Held; i++)
        {
            Host.Run(1);
            maxX = Mathf.Max(maxX, axe.transform.position.x);
            maxY = Mathf.Max(maxY, axe.transform.position.y);
            if (axe.State == EIWeapon.EState.Thrown)
                Assert.True(axe.transform.position.y <= 0.001f || Mathf.Abs(axe.transform.position.x - 4) < 0.001f);
        }

        Assert.Equal(4f, maxX, 3);
        Assert.Equal(2f, maxY, 3);
        Assert.Equal(EIWeapon.EState.Held, axe.State);
        Assert.Same(hero.Animator.transform, axe.transform.parent);
        Assert.True(axe.TravelDistance > 5f + 4f);
    }
}
