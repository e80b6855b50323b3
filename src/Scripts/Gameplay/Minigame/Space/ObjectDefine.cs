/*
 * Defines space minigame object directions, direction bit flags, object kinds and a level range of
 * 1 to 99.
 */
using UnityEngine;

namespace Gameplay.Minigame.Space
{
    public enum EObjectDirection : int
    {
        Up,
        Right,
        Down,
        Left,
    }

    /// <summary>
    /// Each flag is 1 shifted by the matching EObjectDirection value, so directions combine by OR;
    /// Up | Left is 9.
    /// </summary>
    [System.FlagsAttribute]
    public enum EObjectDirectionFlags : int
    {
        Up = 1,
        Right = 2,
        Down = 4,
        Left = 8,
    }

    public enum EObjectType : int
    {
        Player,
        Enemy,
        FuelItem,
        ScoreItem,
        UFOPower,
        FieldWall,
        EndLine,
        None,
    }

    public static class FixedValue
    {
        public const int MIN_LEVEL = 1;
        public const int MAX_LEVEL = 99;
    }
}
