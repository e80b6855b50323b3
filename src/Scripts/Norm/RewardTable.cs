/*
 * Loads rewards from a comma-separated text asset into a list indexed by reward ID. Each reward's
 * unlocked state is one bit in SaveVariable.RewardUnlockFlagsList, with 32 rewards per int.
 * LoadAssetFile must run first, because it grows the saved flag list to fit the rewards.
 * IsUnlockedReward and UnlockReward then index that list directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vallara;
using SaveSystem;

namespace Norm
{
    /// <summary>
    /// 報酬一覧 (解放状態は SaveVariable.RewardUnlockFlagsList のビットに持つ)
    /// </summary>
    internal class RewardTable : Singleton<RewardTable>
    {
        private enum EFormat
        {
            ID,
            Score,
            AtlasPath,
            Sprite,
            ThumbnailAtlasPath,
            ThumbnailSprite,
        }

        private const int FLAG_BIT_SIZE = 32;

        private List<RewardInformation> m_table = new List<RewardInformation>();

        private RewardTable()
        {
        }

        public void LoadAssetFile(TextAsset i_asset)
        {
            VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");
            m_table.Clear();
            string[] lines = i_asset.text.Split('\n');
            foreach (string line in lines)
            {
                string[] param = line.Split(',');
                if (param.Length < Enum.GetValues(typeof(EFormat)).Length)
                {
                    continue;
                }
                int id = int.Parse(param[(int)EFormat.ID]);
                // IDs must run 0, 1, 2 and so on in file order, because an ID is used as the list
                // position.
                VallaraDebug.Assert(id == m_table.Count, "Reward ids must run from 0! id=" + id);
                m_table.Add(new RewardInformation(int.Parse(param[(int)EFormat.Score]),
                    param[(int)EFormat.AtlasPath], param[(int)EFormat.Sprite],
                    param[(int)EFormat.ThumbnailAtlasPath], param[(int)EFormat.ThumbnailSprite]));
            }

            // 解放フラグの保存先を報酬の数だけ用意する
            List<int> flags = SaveVariable.Instance.RewardUnlockFlagsList;
            // Ensures Count / 32 + 1 ints, so 40 rewards need 2 and 32 rewards also get 2.
            // Existing entries are kept, so saved unlocks survive a reload.
            while (flags.Count < m_table.Count / FLAG_BIT_SIZE + 1)
            {
                flags.Add(0);
            }
        }

        public int GetRewardListSize()
        {
            return m_table.Count;
        }

        public RewardInformation GetInformation(int i_id)
        {
            // An out-of-range ID returns null instead of throwing.
            if (i_id < 0 || i_id >= m_table.Count)
            {
                return null;
            }
            return m_table[i_id];
        }

        public bool IsUnlockedReward(int i_id)
        {
            // ID 37 reads int 1, bit 5; the ID must lie within what LoadAssetFile allocated.
            return (SaveVariable.Instance.RewardUnlockFlagsList[i_id / FLAG_BIT_SIZE] & (1 << (i_id % FLAG_BIT_SIZE))) != 0;
        }

        public void UnlockReward(int i_id)
        {
            VallaraDebug.Assert(GetInformation(i_id) != null, "Not found reward! id=" + i_id);
            // Only sets the bit in memory; nothing is saved here.
            SaveVariable.Instance.RewardUnlockFlagsList[i_id / FLAG_BIT_SIZE] |= 1 << (i_id % FLAG_BIT_SIZE);
        }
    }
}
