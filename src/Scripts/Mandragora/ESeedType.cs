/*
 * Lists seed types as ints: HiSpeed 0, Normal 1, Heavy 2.
 */
using UnityEngine;

namespace Mandragora
{
    public enum ESeedType : int
    {
        HiSpeed,
        Normal,
        Heavy,
    }
}
