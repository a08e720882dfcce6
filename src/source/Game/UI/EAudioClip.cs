/// <summary>
/// Byte clip ids: None is 0 and the clips after it take 1 to 32 in declaration order, so inserting
/// one in that run renumbers every later clip up to Music_InGame. The world intro block runs 190 to
/// 206 and the rune totem block 207 to 209; being a byte, no value can exceed 255.
/// </summary>
public enum EAudioClip : byte
{
    None = 0,
    UIButton,
    UIButtonInactive,
    UILogoStart,
    RedBeardLogo,
    UIStreak2,
    UIStreak3,
    UIStreak4,
    UIStreak5,
    Throw,
    Catch,
    AxeFlying,
    FireAxeFlying,
    DeathAxeFlying,
    Kill,
    FinalUnitKill,
    Bash,
    Berserker,
    Longshot,
    CloseEncounter,
    TRAP,
    EnergyPickup,
    EnergyUsage,
    IAPGoldPurchase,
    WinALife,
    LooseRound,
    ChestOpen01,
    SFX_Chest_Show,
    MAP_CHEST_SHOW_01,
    MapBoatSailing,
    UI_Requirement_Complete,
    sfx_levelobjective_success_coinsslam,
    Music_InGame,

    // world intro clips: 190 + world id (GameScene)
    WorldIntro0 = 190, WorldIntro1, WorldIntro2, WorldIntro3, WorldIntro4, WorldIntro5, WorldIntro6, WorldIntro7, WorldIntro8,
    WorldIntro9, WorldIntro10, WorldIntro11, WorldIntro12, WorldIntro13, WorldIntro14, WorldIntro15, WorldIntro16,

    // rune totem clips: 207 + rune index (UIRuneContent)
    RuneTotem0 = 207, RuneTotem1, RuneTotem2
}
