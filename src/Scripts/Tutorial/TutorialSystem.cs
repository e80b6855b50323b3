/*
 * Numbers tutorial steps 0 to 3 in order, with Complete set apart as -1.
 */
using UnityEngine;
using SaveSystem;

namespace Tutorial
{
    /// <summary>
    /// イベントナンバー
    /// </summary>
    public enum ETutorialStep : int
    {
        Prologue,
        GoFarm,
        GrowMandragora,
        HamSerch,
        Complete = -1,
    }
}
