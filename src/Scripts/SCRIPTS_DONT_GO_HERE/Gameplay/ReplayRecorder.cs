using UnityEngine;
using Gameplay.Minigame;
using GameSystem.Minigame;
using Common.Extensions;

namespace Gameplay
{
    public enum ERecordState : int
    {
        None,
        Recording,
        TimeOver,
    }
}
