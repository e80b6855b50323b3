/*
 * Lists save data items as ints from SaveVersion (0) to MinigamePlayCount (24), visible only
 * within this assembly.
 */
using UnityEngine;

namespace SaveSystem
{
    internal enum ESaveType : int
    {
        /// <summary>
        /// Values are implicit, so inserting or reordering a member changes the number of every
        /// member after it.
        /// </summary>
        SaveVersion,
        HamsterCount,
        AddHamsterCount,
        BombHamsterCount,
        PlayerKilledHamsterCount,
        DeadSearchHamsterCount,
        GrowPoint,
        CropCount,
        CropCache,
        NormList,
        RewardUnlockList,
        HamSearchCount,
        TutorialStep,
        EventFlags,
        SoundSystem,
        PlayTime,
        EnterCount,
        InstallDate,
        LastPlayDate,
        ViralityActionCount,
        LastViralityDate,
        NoahRewardPoint,
        MinigameScoreList,
        MinigameBetCount,
        MinigamePlayCount,
    }
}
