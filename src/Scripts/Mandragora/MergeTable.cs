/*
 * Parses merge rules from a text asset and searches a grid of grow points for the first rule whose
 * tagged cell pattern fits. Each rule states where its tags sit, which mandragora IDs each tag
 * accepts, any special conditions, and the ID each tag turns into. LoadAssetFile builds the rule
 * list, and FindMergeInformation tries the rules in order. For each rule it checks the unlock
 * level through MandragoraTable, then matches either fixed positions or a pattern slid across the
 * grid. The matched cells are gathered, filtered by special conditions such as OnlyOne, and turned
 * into a MergeInformation that pairs each cell's current ID with its result ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Mandragora
{
    class MergeTable : Vallara.Singleton<MergeTable>
    {
        /// <summary>
        /// One parsed rule row whose fields are read by EFormat index, so the asset's column order
        /// must follow that enum.
        /// </summary>
        private class MergeConditionInformation
        {
            public string ID{ get; private set; }

            public int UnlockLevel{ get; private set; }

            /// <summary>
            /// True whenever the Type column is non-empty, which selects sliding (relative)
            /// matching instead of fixed-position matching.
            /// </summary>
            public bool Type{ get; private set; }

            /// <summary>
            /// Tag grid sized by the height and width given at load; an empty tag means the cell is
            /// ignored by matching.
            /// </summary>
            public string[,] Point{ get; private set; }

            /// <summary>
            /// Entries of the form tag=ids, searched by IsMatchID for the part before '='.
            /// </summary>
            public List<string> ConditionList{ get; private set; }

            public List<string> ConditionSPList{ get; private set; }

            /// <summary>
            /// Maps a tag to the ID its cells receive after merging.
            /// </summary>
            public Dictionary<string, int> ResultList{ get; private set; }

            public int HeightSize{ get; private set; }

            public int WidthSize{ get; private set; }


            /// <summary>
            /// Equals the number of EFormat members, nine; rows with fewer comma fields are skipped
            /// at load.
            /// </summary>
            public static int FormatValueSize
            {
                get { return Enum.GetValues(typeof(EFormat)).Length; }
            }


            public enum EFormat
            {
                ID,
                UnlockLevel,
                Type,
                Point,
                Condition,
                ConditionSP,
                Result,
                HeightSize,
                WidthSize,
            };


            public MergeConditionInformation(string[] i_format, int i_height, int i_width) { Initialize(i_format, i_height, i_width); }


            /// <summary>
            /// Takes the first condition whose part before '=' equals i_tag, then accepts "all" in
            /// any letter case, or any ID in the '|' list. For "A=3|5" the IDs 3 and 5 match and 4
            /// does not. With no conditions, any valid ID matches. The tag must have an entry,
            /// otherwise the assert fires.
            /// </summary>
            public bool IsMatchID(int i_id, string i_tag)
            {
                if (i_id == MandragoraTable.INVALID_ID) {
                    return false;
                }
                if (ConditionList.Count == 0) {
                    return true;
                }

                string idStr = ConditionList.Find(str => str.Split('=')[0] == i_tag);
                Vallara.VallaraDebug.NullAssert(idStr, "Not found condition! str=" + i_tag);
                string cond = idStr.Split('=')[1];

                if (cond.ToLower() == "all") {
                    return true;
                }

                foreach (string tag in cond.Split('|')) {
                    // Empty pieces from a doubled or trailing '|' are skipped so int.Parse never
                    // sees them.
                    if (tag.Length == 0) {
                        continue;
                    }
                    int condID = int.Parse(tag);
                    if (condID == i_id) {
                        return true;
                    }
                }

                return false;
            }


            /// <summary>
            /// Every listed special condition must hold. Unknown names fall to default and pass,
            /// and so does the single empty entry an empty ConditionSP column produces.
            /// </summary>
            public bool IsMatchSP(List<MatchConditionInformation> i_matchList)
            {
                Vallara.VallaraDebug.NullAssert(i_matchList, "Not found i_matchList!");


                if (ConditionSPList.Count == 0) {
                    return true;
                }

                foreach (string spCond in ConditionSPList) {
                    switch (spCond) {
                    case "OnlyOne":
                        if (!IsOnlyOne(i_matchList)) {
                            return false;
                        }
                        break;

                    default:
                        break;
                    }
                }

                return true;
            }


            /// <summary>
            /// Pairwise check that no two matched cells share a mandragora ID.
            /// </summary>
            private bool IsOnlyOne(List<MatchConditionInformation> i_matchList)
            {
                Vallara.VallaraDebug.NullAssert(i_matchList, "Not set i_matchList!");

                for (int i = 0, size = i_matchList.Count; i < size; i++) {
                    var a = i_matchList[i];

                    for (int o = i + 1; o < size; o++) {
                        var b = i_matchList[o];
                        if (a.ID == b.ID) {
                            return false;
                        }
                    }
                }

                return true;
            }


            private void Initialize(string[] i_format, int i_height, int i_width)
            {
                Vallara.VallaraDebug.NullAssert(i_format, "Not set i_format!");
                Vallara.VallaraDebug.Assert(i_format.Length >= FormatValueSize, "Invalid i_format!");


                ID = i_format[(int)EFormat.ID];
                UnlockLevel = i_format[(int)EFormat.UnlockLevel].Length > 0 ? int.Parse(i_format[(int)EFormat.UnlockLevel]) : 0;
                Type = i_format[(int)EFormat.Type].Length > 0;


                // The Point column is a row-major '|' list. With height 2 and width 3, Point[1,0]
                // takes index 1*3+0 = 3. Entries beyond height*width are ignored.
                string[] splitPoint = i_format[(int)EFormat.Point].Split('|');
                Vallara.VallaraDebug.Assert(splitPoint.Length >= i_height * i_width, "Invalid point format! size=" + splitPoint.Length);
                Point = new string[i_height, i_width];
                for (int h = 0; h < i_height; h++) {
                    for (int w = 0; w < i_width; w++) {
                        int index = h * i_width + w;

                        Point[h, w] = splitPoint[index];
                    }
                }


                // Empty entries are removed, so an empty Condition column gives Count 0, which
                // IsMatchID treats as accepting any valid ID.
                ConditionList = new List<string>(i_format[(int)EFormat.Condition].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                ConditionSPList = new List<string>(i_format[(int)EFormat.ConditionSP].Split('/'));


                ResultList = new Dictionary<string, int>();
                // Each '/' entry must be tag=id, and a repeated tag makes Dictionary.Add throw.
                string[] spResults = i_format[(int)EFormat.Result].Split('/');
                foreach (string spResult in spResults) {
                    string[] values = spResult.Split('=');
                    Vallara.VallaraDebug.Assert(values.Length >= 2, "Invalid resultStr! size=" + values.Length);

                    ResultList.Add(values[0], int.Parse(values[1]));
                }


                // These give the pattern extent for relative matching. Point is read up to this
                // extent, so it must not exceed the height and width passed at load.
                HeightSize = int.Parse(i_format[(int)EFormat.HeightSize]);
                WidthSize = int.Parse(i_format[(int)EFormat.WidthSize]);
            }
        }

        /// <summary>
        /// One grid cell that satisfied its tag, holding the tag, the ID found there, and the
        /// cell's row and column.
        /// </summary>
        private class MatchConditionInformation
        {
            public string Tag{ get; private set; }

            public int ID{ get; private set; }

            public int Height{ get; private set; }

            public int Width{ get; private set; }


            public MatchConditionInformation(string i_tag, int i_id, int i_height, int i_width)
            {
                Tag = i_tag;
                ID = i_id;
                Height = i_height;
                Width = i_width;
            }
        }


        /// <summary>
        /// Rules are kept in file order, and the first one that matches wins in
        /// FindMergeInformation.
        /// </summary>
        private List<MergeConditionInformation> m_conditionList = new List<MergeConditionInformation>();


        private MergeTable() { }


        /// <summary>
        /// Replaces all rules with the asset's '\n'-separated lines, each split on ','. Every
        /// rule's Point grid gets i_heightSize by i_widthSize.
        /// </summary>
        public void LoadAssetFile(TextAsset i_asset, int i_heightSize, int i_widthSize)
        {
            Vallara.VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            Vallara.VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");


            m_conditionList.Clear();
            string[] strs = i_asset.text.Split('\n');
            foreach (string str in strs) {
                string[] formats = str.Split(',');
                // Short lines, such as a blank trailing line, are skipped.
                if (formats.Length < MergeConditionInformation.FormatValueSize) {
                    continue;
                }

                m_conditionList.Add(new MergeConditionInformation(formats, i_heightSize, i_widthSize));
            }
        }


        /// <summary>
        /// Returns null when no rule matches.
        /// </summary>
        public MergeInformation FindMergeInformation(GrowPointInformation[,] i_pointList, int i_heightMax, int i_widthMax)
        {
            Vallara.VallaraDebug.NullAssert(i_pointList, "Not set i_pointList");

            foreach (MergeConditionInformation condInfo in m_conditionList) {
                MergeInformation info = IsMatchMergeInformation(condInfo, i_pointList, i_heightMax, i_widthMax);
                if (info != null) {
                    return info;
                }
            }

            return null;
        }


        private MergeInformation IsMatchMergeInformation(MergeConditionInformation i_conditionInfo, GrowPointInformation[,] i_pointList, int i_heightMax, int i_widthMax)
        {
            Vallara.VallaraDebug.NullAssert(i_conditionInfo, "Not set i_mergeInfo!");


            // Rules above the unlocked generation are dropped before any grid scan.
            if (!Vallara.Singleton<MandragoraTable>.Instance.IsUnlockGeneration(i_conditionInfo.UnlockLevel)) {
                return null;
            }


            // Filled by the matcher, and read only when it reports success.
            List<MatchConditionInformation> matchList = new List<MatchConditionInformation>();
            bool isMatch = false;
            if (i_conditionInfo.Type) {
                //相対判定
                isMatch = IsMatchMerge_Relative(matchList, i_conditionInfo, i_pointList, i_heightMax, i_widthMax);
            } else {
                //絶対判定
                isMatch = IsMatchMerge_Absolute(matchList, i_conditionInfo, i_pointList, i_heightMax, i_widthMax);
            }


            if (!isMatch) {
                return null;
            }


            //ここに来たら合致したので作成
            MergeInformation result = new MergeInformation();
            // A tag with no ResultList entry gets INVALID_ID as its after ID.
            foreach (MatchConditionInformation matchInfo in matchList) {
                int afterID = i_conditionInfo.ResultList.ContainsKey(matchInfo.Tag) ? i_conditionInfo.ResultList[matchInfo.Tag] : MandragoraTable.INVALID_ID;
                result.PointInfoList.Add(new MergePointInformation(matchInfo.Height, matchInfo.Width, matchInfo.ID, afterID));
            }

            return result;
        }


        /// <summary>
        /// Fixed-position match: pattern cell [h,w] is checked against grid cell [h,w], so
        /// i_heightMax and i_widthMax must not exceed the Point grid. Any failing tagged cell
        /// rejects the rule. The caller ignores o_matchList whenever this returns false.
        /// </summary>
        private bool IsMatchMerge_Absolute(List<MatchConditionInformation> o_matchList, MergeConditionInformation i_conditionInfo, GrowPointInformation[,] i_pointList, int i_heightMax, int i_widthMax)
        {
            for (int h = 0; h < i_heightMax; h++) {
                for (int w = 0; w < i_widthMax; w++) {
                    string conditionTag = i_conditionInfo.Point[h, w];
                    //タグ無し
                    if (conditionTag.Length == 0) {
                        continue;
                    }


                    // A null grid cell keeps INVALID_ID, which IsMatchID rejects.
                    int mandragoraID = MandragoraTable.INVALID_ID;
                    //選択されていればマンドラゴラIDを取得しておく
                    GrowPointInformation data = i_pointList[h, w];
                    if (data != null) {
                        mandragoraID = data.MandragoraID;
                    }


                    //空欄のチェック
                    if (mandragoraID == 0) {
                        return false;
                    }

                    if (!i_conditionInfo.IsMatchID(mandragoraID, conditionTag)) {
                        return false;
                    }


                    o_matchList.Add(new MatchConditionInformation(conditionTag, mandragoraID, h, w));
                }
            }


            //ステータス付きの特殊条件判定
            return i_conditionInfo.IsMatchSP(o_matchList);
        }


        /// <summary>
        /// Slides the pattern over each top-left origin. With i_heightMax 5 and HeightSize 2, h
        /// runs from 0 to 3, so rows h and h+1 stay inside the grid. The first origin whose cells
        /// match and pass IsMatchSP wins.
        /// </summary>
        private bool IsMatchMerge_Relative(List<MatchConditionInformation> o_matchList, MergeConditionInformation i_conditionInfo, GrowPointInformation[,] i_pointList, int i_heightMax, int i_widthMax)
        {
            for (int h = 0; h < i_heightMax; h++) {
                if (h > i_heightMax - i_conditionInfo.HeightSize) {
                    break;
                }

                for (int w = 0; w < i_widthMax; w++) {
                    if (w > i_widthMax - i_conditionInfo.WidthSize) {
                        break;
                    }

                    // Nothing was appended here, because the internal check adds cells only on
                    // full success.
                    if (!IsMatchMerge_RelativeInternal(o_matchList, i_conditionInfo, i_pointList, h, w)) {
                        continue;
                    }


                    if (!i_conditionInfo.IsMatchSP(o_matchList)) {
                        // Cleared so the next origin starts with an empty list.
                        o_matchList.Clear();
                    } else {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Checks one origin. Cells go into tmpList and are copied to o_matchList only when every
        /// tagged cell matched, so a partial match leaves o_matchList untouched.
        /// </summary>
        private bool IsMatchMerge_RelativeInternal(List<MatchConditionInformation> o_matchList, MergeConditionInformation i_conditionInfo, GrowPointInformation[,] i_pointList, int i_height, int i_width)
        {
            List<MatchConditionInformation> tmpList = new List<MatchConditionInformation>();

            for (int ch = 0; ch < i_conditionInfo.HeightSize; ch++) {
                for (int cw = 0; cw < i_conditionInfo.WidthSize; cw++) {
                    string conditionTag = i_conditionInfo.Point[ch, cw];
                    //タグ無し
                    if (conditionTag.Length == 0) {
                        continue;
                    }


                    int pointH = i_height + ch;
                    int pointW = i_width + cw;
                    GrowPointInformation data = i_pointList[pointH, pointW];
                    int mandragoraID = (data != null) ? data.MandragoraID : MandragoraTable.INVALID_ID;


                    //空欄のチェック
                    if (mandragoraID == 0) {
                        return false;
                    }
                    if (!i_conditionInfo.IsMatchID(mandragoraID, conditionTag)) {
                        return false;
                    }


                    //条件が合致しているなら一次的に格納する
                    tmpList.Add(new MatchConditionInformation(conditionTag, mandragoraID, pointH, pointW));
                }
            }


            o_matchList.AddRange(tmpList);

            return true;
        }
    }
}
