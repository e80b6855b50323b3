/*
 * Lists recording states as ints: None 0, Recording 1, TimeOver 2.
 */
using UnityEngine;
using Gameplay.Minigame;
using GameSystem.Minigame;

namespace Gameplay
{
    public enum ERecordState : int
    {
        None,
        Recording,
        TimeOver,
    }
}
