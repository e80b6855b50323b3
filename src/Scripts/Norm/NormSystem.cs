/*
 * Lists norm categories as ints from Tutorial (0) to BetHamster (11), visible only within this
 * assembly.
 */
using UnityEngine;
using SaveSystem;

namespace Norm
{
    internal enum ENormCategory : int
    {
        Tutorial,
        PlantSeed,
        Mandragora,
        HamSearch,
        DeadHamster,
        KillHamster,
        Crop,
        AddHamster,
        BombHamster,
        PlayMinigame,
        ClearMinigame,
        BetHamster,
    }
}
