using UnityEngine;
using GameSystem;
using Common.Extensions;

namespace Gameplay.Minigame.UFO
{
    public enum ETargetPos : int
    {
        Left,
        Center,
        Right,
        Trash,
    }
}
