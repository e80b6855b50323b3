/*
 * Lists UFO minigame target positions, with Trash as value 3.
 */
using UnityEngine;
using GameSystem;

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
