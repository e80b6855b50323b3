/*
 * Declares sharing targets, analytics event IDs, ad screens and ad positions as ints; the first
 * two are internal to this assembly.
 */
using UnityEngine;

namespace Social
{
    internal enum EViralityType : int
    {
        Facebook,
        Twitter,
    }
    internal enum EFlurryID : int
    {
        StartSession,
        EndSession,
        Advertisement,
        PageVisit,
        Virality,
        HamstarVanish,
        HamQuote,
        HamSearch,
        HamSearchLink,
        MandoragoraSeed,
        MandoragoraDescription,
        TaskCompleted,
        RewardUnlocked,
        StartMinigame,
    }
    public enum EAdType : int
    {
        Field,
        Farm,
        Help,
        /// <summary>
        /// None is 3, placed after the three ad screens Field, Farm and Help.
        /// </summary>
        None,
    }
    public enum EAdPosition : int
    {
        Top,
        Bottom,
    }

}
