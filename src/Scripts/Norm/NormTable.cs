/*
 * Loads norms from a comma-separated text asset into one list per category. Each norm's state is
 * kept as bits in that category's saved NormSaveData: ShowFlags, NewFlags and CompleteFlags, with
 * NormInformation.Index as the bit position. LoadAssetFile must run before any lookup can find a
 * norm. The UpdateNorm_* methods read counters from SaveVariable and complete each shown norm
 * whose target is met. Completing a norm reveals the next incomplete norm in its category as new,
 * and that one is checked in the same pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vallara;
using SaveSystem;
using GameSystem.Minigame;

namespace Norm
{
    /// <summary>
    /// ノルマ一覧 (表示・NEW・達成の状態は SaveVariable.NormFlagsList に持つ)
    /// </summary>
    internal class NormTable : Singleton<NormTable>
    {
        /// <summary>
        /// The column order of each line; the number of members is also the fewest columns a line
        /// may have.
        /// </summary>
        private enum EFormat
        {
            ID,
            Title,
            Description,
            Point,
            Target,
        }

        /// <summary> フラグは int のビットで持つので種類毎に32個まで </summary>
        private const int CATEGORY_NORM_MAX = 32;

        private Dictionary<ENormCategory, List<NormInformation>> m_table = new Dictionary<ENormCategory, List<NormInformation>>();

        private NormTable()
        {
            // Every category gets a list up front, so m_table[category] never misses, even for a
            // category with no rows.
            foreach (ENormCategory category in Enum.GetValues(typeof(ENormCategory)))
            {
                m_table.Add(category, new List<NormInformation>());
            }
        }

        public void LoadAssetFile(TextAsset i_asset)
        {
            VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");
            foreach (List<NormInformation> list in m_table.Values)
            {
                list.Clear();
            }
            string[] lines = i_asset.text.Split('\n');
            foreach (string line in lines)
            {
                string[] param = line.Split(',');
                // Lines with too few columns, such as a blank trailing line, are skipped without
                // an error.
                if (param.Length < Enum.GetValues(typeof(EFormat)).Length)
                {
                    continue;
                }
                string id = param[(int)EFormat.ID];
                // An ID such as "Crop_3" splits into a category name and bit index 3; Enum.Parse
                // throws if the name is not an ENormCategory.
                string[] idParts = id.Split('_');
                VallaraDebug.Assert(idParts.Length == 2, "Invalid norm id! id=" + id);
                ENormCategory category = (ENormCategory)Enum.Parse(typeof(ENormCategory), idParts[0]);
                int index = int.Parse(idParts[1]);
                VallaraDebug.Assert(index >= 0 && index < CATEGORY_NORM_MAX, "Invalid norm index! id=" + id);
                // Only the rows loaded so far are searched, so a repeated ID within the same file
                // is caught.
                VallaraDebug.Assert(FindNorm(id) == null, "Already created norm! id=" + id);

                NormInformation info = new NormInformation(id, category, index,
                    param[(int)EFormat.Title], param[(int)EFormat.Description],
                    int.Parse(param[(int)EFormat.Point]), ulong.Parse(param[(int)EFormat.Target]));
                m_table[category].Add(info);
            }
            foreach (List<NormInformation> list in m_table.Values)
            {
                // Sorting by Index makes the first incomplete norm found by UpdateNormList the
                // lowest-numbered one. The subtraction cannot overflow, since indexes are 0 to 31.
                list.Sort((NormInformation a, NormInformation b) => a.Index - b.Index);
            }
        }

        /// <summary>
        /// 種類毎に、まだ達成していない次のノルマを表示する (初めて表示するものはNEW)
        /// </summary>
        public void UpdateNormList()
        {
            // Per category, only the first incomplete norm is revealed, and nothing changes while
            // it is already shown. For example, with norms 0, 1 and 2 where norm 0 is complete,
            // norm 1 gets its Show and New bits, and a second call does nothing.
            foreach (ENormCategory category in Enum.GetValues(typeof(ENormCategory)))
            {
                SaveVariable.NormSaveData data = SaveVariable.Instance.NormFlagsList[category];
                NormInformation next = m_table[category].Find((NormInformation info) => !IsComplete(info));
                if (next == null || (data.ShowFlags & Bit(next)) != 0)
                {
                    continue;
                }
                data.ShowFlags |= Bit(next);
                data.NewFlags |= Bit(next);
            }
        }

        /// <summary>
        /// IDのノルマを達成する
        /// </summary>
        public void CompleteNorm(string i_normID)
        {
            NormInformation info = FindNorm(i_normID);
            VallaraDebug.NullAssert(info, "Not found norm! id=" + i_normID);
            Complete(info);
        }

        /// <summary>
        /// 表示中で達成していないノルマ
        /// </summary>
        public List<NormInformation> GetShowNormList(ENormCategory i_category)
        {
            SaveVariable.NormSaveData data = SaveVariable.Instance.NormFlagsList[i_category];
            // The result keeps index order, because each category list is sorted at load.
            return m_table[i_category].FindAll((NormInformation info) => (data.ShowFlags & Bit(info)) != 0 && !IsComplete(info));
        }

        public List<NormInformation> GetCompletedNormList(ENormCategory i_category)
        {
            return m_table[i_category].FindAll((NormInformation info) => IsComplete(info));
        }

        public bool IsNewNorm(NormInformation i_info)
        {
            return (SaveVariable.Instance.NormFlagsList[i_info.Category].NewFlags & Bit(i_info)) != 0;
        }

        /// <summary>
        /// NEWを外す
        /// </summary>
        public void LookNewNorm(NormInformation i_info)
        {
            // Clears only this norm's New bit; its Show and Complete bits are unchanged.
            SaveVariable.Instance.NormFlagsList[i_info.Category].NewFlags &= ~Bit(i_info);
        }

        public void UpdateNorm_AddHamster()
        {
            UpdateNorm(ENormCategory.AddHamster, SaveVariable.Instance.AddHamsterCount);
        }

        public void UpdateNorm_BombHamster()
        {
            UpdateNorm(ENormCategory.BombHamster, SaveVariable.Instance.BombHamsterCount);
        }

        public void UpdateNorm_KillHamster()
        {
            UpdateNorm(ENormCategory.KillHamster, (ulong)SaveVariable.Instance.PlayerKilledHamsterCount);
        }

        public void UpdateNorm_DeadHamster()
        {
            UpdateNorm(ENormCategory.DeadHamster, (ulong)SaveVariable.Instance.DeadSearchHamsterCount);
        }

        public void UpdateNorm_HamSearch()
        {
            ulong count = 0;
            // The count is the sum of all per-entry search counts.
            foreach (int searchCount in SaveVariable.Instance.HamSearchCountList.Values)
            {
                count += (ulong)searchCount;
            }
            UpdateNorm(ENormCategory.HamSearch, count);
        }

        /// <summary>
        /// 収穫回数と収穫したマンドラゴラの種類数
        /// </summary>
        public void UpdateNorm_CropMandragora()
        {
            UpdateNorm(ENormCategory.Crop, SaveVariable.Instance.GetCropCount());
            // The Mandragora category counts the distinct mandragoras returned by
            // FindCropedMandragoraList, not harvests.
            UpdateNorm(ENormCategory.Mandragora, (ulong)Mandragora.MandragoraTable.Instance.FindCropedMandragoraList().Count);
        }

        /// <summary>
        /// ミニゲームのプレイ回数と賭けたハムスター数
        /// </summary>
        public void UpdateNorm_PlayMinigame()
        {
            ulong count = 0;
            foreach (int playCount in SaveVariable.Instance.MinigamePlayCountList.Values)
            {
                count += (ulong)playCount;
            }
            UpdateNorm(ENormCategory.PlayMinigame, count);
            UpdateNorm(ENormCategory.BetHamster, SaveVariable.Instance.MinigameBetCount);
        }

        /// <summary>
        /// クリアしたミニゲームのレベル数
        /// </summary>
        public void UpdateNorm_ClearMinigame()
        {
            ulong count = 0;
            foreach (KeyValuePair<EMinigameType, List<int>> pair in SaveVariable.Instance.MinigameHiScoreList)
            {
                // For each minigame in the hi-score list, levels 1 up to the number of saved
                // entries are checked.
                for (int level = 1; level <= pair.Value.Count; ++level)
                {
                    if (MinigameStorage.Instance.IsClearMinigame(pair.Key, level))
                    {
                        ++count;
                    }
                }
            }
            UpdateNorm(ENormCategory.ClearMinigame, count);
        }

        /// <summary>
        /// 表示中のノルマで、回数が目標に届いたものを達成する (達成で出た次のノルマもすぐ確かめる)
        /// </summary>
        private void UpdateNorm(ENormCategory i_category, ulong i_count)
        {
            NormInformation info;
            // The shown list is fetched again on each pass, because Complete can reveal the next
            // norm. For example, a count of 120 with targets 10, 100 and 1000 completes 10, then
            // 100, then stops at 1000. Each pass completes one norm, which drops it from the list,
            // so the loop ends.
            while ((info = GetShowNormList(i_category).Find((NormInformation norm) => i_count >= norm.Target)) != null)
            {
                Complete(info);
            }
        }

        private void Complete(NormInformation i_info)
        {
            // Completing twice does nothing, so no second message or log event is sent.
            if (IsComplete(i_info))
            {
                return;
            }
            SaveVariable.NormSaveData data = SaveVariable.Instance.NormFlagsList[i_info.Category];
            // Show is set and New is cleared, so a norm completed by ID before it was revealed
            // still counts as seen. UpdateNormList then reveals the next norm.
            data.ShowFlags |= Bit(i_info);
            data.CompleteFlags |= Bit(i_info);
            data.NewFlags &= ~Bit(i_info);
            UpdateNormList();

            // The completion message is queued only when a NormMessageManager instance exists; the
            // log event is sent either way.
            if (UI.NormMessageManager.Instance != null)
            {
                UI.NormMessageManager.Instance.AddMessage(i_info.Title, UI.NormMessageManager.EMessageType.Complete);
            }
            Social.FlurryManager.Instance.SendLogEvent(Social.EFlurryID.TaskCompleted, i_info.ID);
        }

        private bool IsComplete(NormInformation i_info)
        {
            return (SaveVariable.Instance.NormFlagsList[i_info.Category].CompleteFlags & Bit(i_info)) != 0;
        }

        private NormInformation FindNorm(string i_normID)
        {
            foreach (List<NormInformation> list in m_table.Values)
            {
                NormInformation info = list.Find((NormInformation norm) => norm.ID == i_normID);
                if (info != null)
                {
                    return info;
                }
            }
            return null;
        }

        private static int Bit(NormInformation i_info)
        {
            // For example, Index 3 gives 8 and Index 31 gives the sign bit.
            return 1 << i_info.Index;
        }
    }
}
