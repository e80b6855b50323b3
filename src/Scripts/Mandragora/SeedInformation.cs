/*
 * Holds per-level growth data for one seed type. The data is parsed from one string per EFormat
 * column, each a comma list with one value per level. LevelFormat must succeed before the getters
 * return data. GetMaxLevel depends on MandragoraTable's unlock state, while GetBombLevel ignores
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mandragora
{
    internal class SeedInformation
    {
        public enum EFormat
        {
            Size,
            Sprite,
            BlossomTime,
            BlossomTimeRange,
            ChargeTime,
            AnimationSpeed,
        };



        private ESeedType m_seedType;
        private List<SeedLevelInformation> m_levelTable = new List<SeedLevelInformation>();


        public SeedInformation() { }


        /// <summary>
        /// i_infoStr[k] is column k in EFormat order. The first value of the Size column is the
        /// level count, and every other column needs at least that many entries; for example, Size
        /// "3" with BlossomTime "1.5,2,4". On a bad shape it warns and returns false, leaving the
        /// previous table intact.
        /// </summary>
        public bool LevelFormat(ESeedType i_seedType, string[] i_infoStr)
        {
            int valueSize = Enum.GetValues(typeof(EFormat)).Length;
            if (i_infoStr == null || i_infoStr.Length < valueSize) {
                Vallara.VallaraDebug.WarningLog("Invalid seed level Format!");
                return false;
            }


            string[][] splitStrs = new string[valueSize][];
            for (int i = 0; i < valueSize; i++) {
                splitStrs[i] = i_infoStr[i].Split(',');
            }

            //レベル数を取得
            if (splitStrs[(int)EFormat.Size].Length <= 0) {
                Vallara.VallaraDebug.WarningLog("Invalid seed level Format!");
                return false;
            }
            int levelSize = int.Parse(splitStrs[(int)EFormat.Size][0]);

            for (int i = 0; i < valueSize; i++) {
                if (i == (int)EFormat.Size) {
                    continue;
                }

                if (splitStrs[i].Length < levelSize) {
                    Vallara.VallaraDebug.WarningLog("Invalid seed level Format!");
                    return false;
                }
            }


            //初期化
            m_levelTable.Clear();
            // The table is cleared only after all shape checks pass; a parse exception after this
            // point leaves it partly filled.
            for (int i = 0; i < levelSize; i++) {
                string sprite = splitStrs[(int)EFormat.Sprite][i];
                float blossomTime = float.Parse(splitStrs[(int)EFormat.BlossomTime][i], CultureInfo.InvariantCulture);
                float blossomTimeRange = float.Parse(splitStrs[(int)EFormat.BlossomTimeRange][i], CultureInfo.InvariantCulture);
                float chargeTime = float.Parse(splitStrs[(int)EFormat.ChargeTime][i], CultureInfo.InvariantCulture);
                int animSpeed = int.Parse(splitStrs[(int)EFormat.AnimationSpeed][i]);


                m_levelTable.Add(new SeedLevelInformation(sprite, blossomTime, blossomTimeRange, chargeTime, animSpeed));
            }


            // Set only on success, and read by GetMaxLevel.
            m_seedType = i_seedType;

            return true;
        }


        public SeedLevelInformation GetLevelInformation(int i_level)
        {
            // Any level at or past the end yields null.
            if (i_level < m_levelTable.Count) {
                return m_levelTable[i_level];
            }

            return null;
        }


        /// <summary>
        /// Gives the last index, minus one more for non-Heavy seeds while generation 1 is locked.
        /// With 4 levels this is 3, or 2 when cut.
        /// </summary>
        public int GetMaxLevel()
        {
            int size = m_levelTable.Count - 1;

            //ヘビーシード・解放されていない生成物はレベル切られるように
            if (m_seedType != ESeedType.Heavy && !Vallara.Singleton<MandragoraTable>.Instance.IsUnlockGeneration(1)) {
                size--;
            }

            return size;
        }


        /// <summary>
        /// The last index, regardless of seed type or unlock state.
        /// </summary>
        public int GetBombLevel()
        {
            return m_levelTable.Count - 1;
        }


        /// <summary>
        /// Sums BlossomTime plus BlossomTimeRange for levels 0 through i_level inclusive. Levels
        /// (1, 0.5) and (2, 1) with i_level 1 give 4.5. The level must be below GetMaxLevel.
        /// </summary>
        public float ComputeSumBlossomTime(int i_level)
        {
            Vallara.VallaraDebug.Assert(i_level < GetMaxLevel(), "Invalid seed level! level=" + i_level + ", max=" + GetMaxLevel());


            float t = 0.0f;
            for (int i = 0; i <= i_level; i++) {
                var levelInfo = GetLevelInformation(i);
                t += (levelInfo.BlossomTime + levelInfo.BlossomTimeRange);
            }

            return t;
        }
    }
}
