/*
 * Holds one SeedInformation per ESeedType. The constructor creates them all, so GetInformation
 * finds every type even before loading. LoadAssetFile reads the asset in blocks: a header line
 * whose first comma field is a seed type name, followed by one line per SeedInformation.EFormat
 * member, which are handed to that type's LevelFormat. Lines whose first field is not a type name
 * are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Mandragora
{
    internal class SeedTable : Vallara.Singleton<SeedTable>
    {
        /// <summary>
        /// Column order; this class reads only ID, as the position of the seed type name in a
        /// header line.
        /// </summary>
        private enum EFormat
        {
            ID,
            Name,
            Atlas,
            File,
            Rare,
            GrowTimeMin,
            GrowTimeMax,
            AddCountMin,
            AddCountMax,
            Seed,
            SEFile,
            SEPitch,
            Description,
        };


        private Dictionary<ESeedType, SeedInformation> m_table = new Dictionary<ESeedType, SeedInformation>();


        private SeedTable()
        {
            foreach (ESeedType type in Enum.GetValues(typeof(ESeedType))) {
                // Every enum value gets an entry, so the GetInformation indexer finds any defined
                // ESeedType.
                m_table.Add(type, new SeedInformation());
            }
        }


        public void LoadAssetFile(TextAsset i_asset)
        {
            Vallara.VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            Vallara.VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");


            string[] strs = i_asset.text.Split('\n');
            for (int i = 0, size = strs.Length; i < size; i++) {
                string str = strs[i];


                //シード変換
                ESeedType type;
                // Only a header line passes this check; any other line is skipped.
                if (!ConvertStringToSeedType(out type, str.Split(',')[(int)EFormat.ID])) {
                    continue;
                }


                string[] infoStrs = new string[GameSystem.GameUtility.GetEnumSize<SeedInformation.EFormat>()];
                for (int s = 0, sSize = infoStrs.Length; s < sSize; s++) {
                    infoStrs[s] = strs[++i];
                }

                m_table[type].LevelFormat(type, infoStrs);
            }
        }


        public SeedInformation GetInformation(ESeedType i_type)
        {
            return m_table[i_type];
        }


        private bool ConvertStringToSeedType(out ESeedType o_seed, string i_text)
        {
            o_seed = ESeedType.Normal;

            foreach (ESeedType type in Enum.GetValues(typeof(ESeedType))) {
                // The text must equal the enum name exactly: the match is case-sensitive with no
                // trimming. On failure the output stays Normal.
                if (type.ToString() == i_text) {
                    o_seed = type;
                    return true;
                }
            }

            return false;
        }
    }
}
