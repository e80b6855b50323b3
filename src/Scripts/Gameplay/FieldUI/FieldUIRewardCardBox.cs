/*
 * Reuses PictureBookMandragoraCardBox under the FieldUI namespace and adds no members of its own.
 */
using UnityEngine;
using Vallara;

namespace Gameplay.FieldUI
{
    class FieldUIRewardCardBox : Gameplay.PictureBook.PictureBookMandragoraCardBox
    {
    }
}
