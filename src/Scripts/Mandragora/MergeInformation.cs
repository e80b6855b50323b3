/*
 * Plain data holders for a merge. MergeInformation gathers MergePointInformation entries, and each
 * entry records a grid cell by height and width index together with the mandragora ID before and
 * after the merge. All values are set at construction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Mandragora
{
    public class MergeInformation
    {
        public MergeInformation()
        {
            // The list is created here, so it is never null; the setter is private, but the list's
            // contents can still change.
            PointInfoList = new List<MergePointInformation>();
        }


        public List<MergePointInformation> PointInfoList{ get; private set; }
    }


    public class MergePointInformation
    {
        public MergePointInformation(int i_heightIndex, int i_widthIndex, int i_beforeID, int i_afterID)
        {
            HeightIndex = i_heightIndex;
            WidthIndex = i_widthIndex;
            BeforeMandragoraID = i_beforeID;
            AfterMandragoraID = i_afterID;
        }


        public int HeightIndex{ get; private set; }

        public int WidthIndex{ get; private set; }

        public int BeforeMandragoraID{ get; private set; }

        public int AfterMandragoraID{ get; private set; }
    }
}
