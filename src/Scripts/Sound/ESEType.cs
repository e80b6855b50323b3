/*
 * Defines sound identifiers: EBGMType for background music with None (4) last, and ESEType for
 * sound effects numbered 0 to 32 in declaration order.
 */
namespace Sound
{
    public enum EBGMType : int
    {
        Field,
        Prologue,
        Ending,
        Minigame,
        None,
    }

    public enum ESEType : int
    {
        HamsterSqueal,
        HamsterEat,
        HamsterEat_GoodTaste,
        HamsterEat_Serif_Ume,
        HamsterEat_Serif_Hurusato,
        Seed_HiSpeed,
        Seed_Normal,
        Seed_Heavy,
        Leaf_Charge,
        Leaf_LevelUp,
        Leaf_Bomb,
        MandragoraRoar,
        Whistle,
        MandragoraChorus,
        Meteor,
        Minigame_ResultScore,
        Minigame_ResultClear,
        UFO_Belt,
        UFO_Fly,
        UFO_Landing,
        UFO_Ride,
        UFO_Miss,
        UFO_Minigame_Finish,
        Merge_Sync,
        /// <summary>
        /// These hamster lines are not grouped with the other HamsterEat members: they are 24 and
        /// 25, outside the 1 to 4 run.
        /// </summary>
        HamsterEat_Serif_Nanjya,
        HamsterEat_Serif_Umaizo,
        UFO_SwithRoute,
        UFO_Alarm,
        Space_GetHamster,
        Space_GetFuel,
        Space_HitEnemy,
        Space_Crash,
        Minigame_Result_Falure,
    }
}
