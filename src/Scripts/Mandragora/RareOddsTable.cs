/*
 * Loads weighted rarity tables for each seed type from a text asset and draws a rarity level with
 * two weighted rolls. The first roll picks a table by its Odds, and the second picks a level
 * within it by LevelOddsList. The constructor creates an empty list for every ESeedType.
 * LoadAssetFile appends rows to those lists without clearing them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mandragora
{
    internal class RareOddsTable
    {
        /// <summary>
        /// One weighted table, holding its own pick weight and a weight for each level.
        /// </summary>
        private class LevelOddsTable
        {
            public float Odds{ get; set; }

            public List<float> LevelOddsList{ get; set; }


            public LevelOddsTable(float i_odds)
            {
                Odds = i_odds;
                LevelOddsList = new List<float>();
            }
        }



        /// <summary>
        /// The three leading columns of each row; the table groups follow them.
        /// </summary>
        private enum EFormat
        {
            Seed,
            TableSize,
            LevelSize,
        };




        private Dictionary<ESeedType, List<LevelOddsTable>> m_table = new Dictionary<ESeedType, List<LevelOddsTable>>();


        public RareOddsTable()
        {
            foreach (ESeedType type in Enum.GetValues(typeof(ESeedType))) {
                m_table.Add(type, new List<LevelOddsTable>());
            }
        }


        public void LoadAssetFile(TextAsset i_asset)
        {
            Vallara.VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            Vallara.VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");


            string[] strs = i_asset.text.Split('\n');
            foreach (string str in strs) {
                string[] formats = str.Split(',');
                if (formats.Length < Enum.GetValues(typeof(EFormat)).Length) {
                    continue;
                }

                //フォーマットに分解
                ESeedType type = ConvertStringToSeedType(formats[(int)EFormat.Seed]);
                int tableSize = int.Parse(formats[(int)EFormat.TableSize]);
                int levelSize = int.Parse(formats[(int)EFormat.LevelSize]);
                int x = (int)EFormat.LevelSize + 1;
                // After the leading columns come tableSize groups, each an odds value followed by
                // levelSize level odds. With levelSize 2 and tableSize 2, size is 3 + 3*2 = 9.
                // Index 3 is an odds value, 4 and 5 are its levels, and the next group starts at
                // 6.
                for (int i = x, size = x + (levelSize + 1) * tableSize; i < size; ++i) {
                    float odd = float.Parse(formats[i], CultureInfo.InvariantCulture);
                    LevelOddsTable levelOddsTable = new LevelOddsTable(odd);

                    int offset = i + 1;
                    for (int l = offset, e = offset + levelSize; l < e; l++) {
                        float levelOdd = float.Parse(formats[l], CultureInfo.InvariantCulture);
                        levelOddsTable.LevelOddsList.Add(levelOdd);

                        // Leaves i on the last level value, so the outer ++i lands on the next
                        // group's odds; with levelSize 0, i is unchanged.
                        i = l;
                    }

                    m_table[type].Add(levelOddsTable);
                }
            }
        }


        /// <summary>
        /// Returns a 1-based level. With level odds 0.7 and 0.3 and a roll of 0.8, 0.8-0.7 = 0.1
        /// stays positive, then 0.1-0.3 drops below zero, so 2 is returned. If the weights sum
        /// below the roll, the assert fires and the last level is returned.
        /// </summary>
        public int GetRareInRandom(ESeedType i_seed)
        {
            LevelOddsTable table = GetTableInRandom(i_seed);

            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            for (int i = 0, size = table.LevelOddsList.Count; i < size; ++i) {
                float odd = table.LevelOddsList[i];
                rand -= odd;

                if (rand <= 0.0f) {
                    return i + 1;
                }
            }

            Vallara.VallaraDebug.Assert(false, "Invalid rare type table odds!");
            return table.LevelOddsList.Count;
        }


        /// <summary>
        /// Matches enum names exactly and case-sensitively; unknown text asserts and yields Normal.
        /// </summary>
        private ESeedType ConvertStringToSeedType(string i_str)
        {
            foreach (ESeedType type in Enum.GetValues(typeof(ESeedType))) {
                if (type.ToString() == i_str) {
                    return type;
                }
            }

            Vallara.VallaraDebug.Assert(false, "Invalid seed type! string=" + i_str);
            return ESeedType.Normal;
        }


        /// <summary>
        /// Uses the same subtraction walk over each table's Odds and falls back to the last table.
        /// </summary>
        private LevelOddsTable GetTableInRandom(ESeedType i_seed)
        {
            Vallara.VallaraDebug.Assert(m_table.ContainsKey(i_seed), "Not found rare table! seed=" + i_seed);
            Vallara.VallaraDebug.Assert(m_table[i_seed].Count > 0, "Not found rare table! seed=" + i_seed);

            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            foreach (LevelOddsTable tableInfo in m_table[i_seed]) {
                rand -= tableInfo.Odds;
                if (rand <= 0.0f) {
                    return tableInfo;
                }
            }

            Vallara.VallaraDebug.Assert(false, "Invalid rare type table odds!");
            return m_table[i_seed][m_table[i_seed].Count - 1];
        }
    }
}
