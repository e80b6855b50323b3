/*
 * Keeps the mandragora records read from a comma-separated text asset, a de-duplicated list of
 * their atlas paths, and one unlock flag per generation. LoadAssetFile must run first: it fills
 * the table through SetInfo, adds a false flag for each generation it finds, then passes the ID
 * list to CropStorage. Unlock state comes from the saved crop counts in
 * SaveVariable.CropMandragoraList. UpdateUnlockGenerationList sets a generation's flag once every
 * entry in that generation has a positive count, and FindCurrentUnlockMandragoraList and
 * IsUnlockGeneration read those flags. FindIDInRandom picks a plantable entry by weighted random
 * choice on Odds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Mandragora
{
    public class MandragoraTable : Vallara.Singleton<MandragoraTable>
    {
        public const int DEFAULT_MANDRAGORA_ID = 1;
        public const int INVALID_ID = 0;


        /// <summary>
        /// Entries in load order; SetInfo asserts that each ID appears only once.
        /// </summary>
        private List<MandragoraInformation> m_table = new List<MandragoraInformation>();
        /// <summary>
        /// Atlas paths; SetInfo adds each distinct path once.
        /// </summary>
        private List<string> m_resourcePathTable = new List<string>();
        /// <summary>
        /// Maps a generation to its unlock flag. A generation that is not a key counts as unlocked
        /// in IsUnlockGeneration.
        /// </summary>
        private Dictionary<int, bool> m_unlockGenerationList = new Dictionary<int, bool>();


        private MandragoraTable() { }


        public string[] ResourcePathTable{
            // ToArray builds a new array on each read, so callers cannot change the internal list
            // through it.
            get { return m_resourcePathTable.ToArray(); }
        }


        public void LoadAssetFile(TextAsset i_asset)
        {
            Vallara.VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            Vallara.VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");


            // One record per line. A line with fewer comma fields than EFormat has members, such
            // as a blank last line, is skipped.
            string[] strs = i_asset.text.Split('\n');
            foreach (string str in strs) {
                List<string> formats = new List<string>(str.Split(','));
                if (formats.Count < Enum.GetValues(typeof(MandragoraInformation.EFormat)).Length) {
                    continue;
                }
                
                SetInfo(new MandragoraInformation(formats));
            }


            //世代解放テーブル初期化
            m_unlockGenerationList.Clear();
            // Clearing first means each load resets every generation to locked.
            foreach (var info in m_table) {
                int gen = info.Generation;
                if (!m_unlockGenerationList.ContainsKey(gen)) {
                    m_unlockGenerationList.Add(gen, false);
                }
            }


            //-栽培データ準備
            CropStorage.Instance.Initialize(GetIDList());
            
        }


        //初期化用
        public void InitializeCropList()
        {
            // Discards all saved counts and puts one fresh CropInformation under each table ID.
            SaveSystem.SaveVariable.Instance.CropMandragoraList.Clear();

            m_table.ForEach(info => {
                SaveSystem.SaveVariable.Instance.CropMandragoraList.Add(info.ID, new SaveSystem.SaveVariable.CropInformation());
            });
        }


        //世代ごとの解放リストを更新
        public void UpdateUnlockGenerationList()
        {
            // The keys are copied first because the per-generation overload assigns into
            // m_unlockGenerationList, and that must not happen while the dictionary itself is
            // being enumerated.
            List<int> key = new List<int>();
            foreach (var data in m_unlockGenerationList) {
                key.Add(data.Key);
            }
            
            foreach (int gen in key) {
                UpdateUnlockGenerationList(gen);
            }
        }


        //世代ごとの解放リストを更新
        public void UpdateUnlockGenerationList(int i_generation)
        {
            // Precondition: the generation must be a key, so it must occur in the loaded table.
            Vallara.VallaraDebug.Assert(m_unlockGenerationList.ContainsKey(i_generation), "not found generation! generation=" + i_generation);


            //キャッシュ済み、もしくは栽培不可能な世代ならスキップ
            if (m_unlockGenerationList[i_generation]) {
                // A flag that is true stays true until the next LoadAssetFile.
                return;
            }


            var genList = m_table.FindAll(info => info.Generation == i_generation);
            //この世代がカウント1以上であるIDを持っていないならスキップ
            var cropDB = Vallara.Singleton<SaveSystem.SaveVariable>.Instance.CropMandragoraList;
            // Every entry of the generation needs a saved count above zero. The first entry that
            // is missing or at zero returns early and leaves the flag false. Example: generation 2
            // holds IDs 5 and 6 with counts 3 and 0, so it stays locked.
            foreach (var data in genList) {
                //マンドラゴラ全解放モード中であり・マンドラゴラ解放レベルを下回ってるならは全解放状態に
                if (GameSystem.GameFixedValue.UnlockMandragoraMode && i_generation <= GameSystem.GameFixedValue.UnlockMandragoraLevel) {
                    if (!cropDB.ContainsKey(data.ID)) {
                        cropDB.Add(data.ID, new SaveSystem.SaveVariable.CropInformation());
                    }
                    if (cropDB[data.ID].Count == 0) {
                        cropDB[data.ID].Count = 1;
                    }
                }

                if (!cropDB.ContainsKey(data.ID)) {
                    return;
                }
                if (cropDB[data.ID].Count == 0) {
                    return;
                }
            }

            //このタイミングなら解放成功
            m_unlockGenerationList[i_generation] = true;
        }


        public MandragoraInformation GetDefaultInfo()
        {
            // Can return null when no entry has ID 1.
            return GetInfo(DEFAULT_MANDRAGORA_ID);
        }


        public MandragoraInformation GetInfo(int i_id)
        {
            // Linear search; returns null when no ID matches.
            return m_table.Find(data => data.ID == i_id);
        }


        public void SetInfo(MandragoraInformation i_info)
        {
            Vallara.VallaraDebug.NullAssert(i_info, "Not set i_info!");
            Vallara.VallaraDebug.Assert(m_table.Find(data => data.ID == i_info.ID) == null, "Already MandragoraInformation! id=" + i_info.ID);


            m_table.Add(i_info);


            // Several entries can share an atlas path; it is stored only once.
            if (m_resourcePathTable.Find(path => path == i_info.AtlasPath) == null) {
                m_resourcePathTable.Add(i_info.AtlasPath);
            }
        }


        public int FindIDInRandom(ESeedType i_seed, int i_level)
        {
            // The candidates are the entries whose CanPlant accepts this seed type and level.
            var list = m_table.FindAll(info => info.CanPlant(i_seed, i_level));

            //生成コスト合計を取得
            float sumOdds = 0.0f;
            list.ForEach(info => sumOdds += info.Odds);

            // Example: odds 1, 3, 0, 2 give a sum of 6. A roll of 3.5 becomes 2.5 after the first
            // entry and -0.5 after the second, so the second entry is chosen. An entry with zero
            // odds is skipped, so it is never picked.
            float rand = UnityEngine.Random.Range(0.0f, sumOdds);
            if (Vallara.VallaraDebug.LogLevel == Vallara.VallaraDebug.ELogLevel.All) {
                // The level is logged one-based.
                Vallara.VallaraDebug.Log("Seed:" + i_seed + " Level:" + (i_level + 1) + " Sum:" + sumOdds + " Rand:" + rand);
                list.ForEach(info => Vallara.VallaraDebug.Log("ID:" + info.ID + " Name:" + info.Name + " Gen:" + info.Generation + " Odds:" + info.Odds));
            }

            foreach (var info in list) {
                //オッズが0ならスキップ
                if (info.Odds <= 0.0f) {
                    continue;
                }

                //抽出
                rand -= info.Odds;
                if (rand <= 0.0f) {
                    return info.ID;
                }
            }


            // Reached when there are no candidates or when every candidate has zero odds. The
            // result then falls back to the first table entry.
            Vallara.VallaraDebug.WarningLog("Not found mandragora! seed=" + i_seed + ", level=" + i_level);

            return m_table[0].ID;
        }
        


        public List<MandragoraInformation> FindCurrentUnlockMandragoraList()
        {
            // Entries with UnlockGeneration 0 are always included. This checks UnlockGeneration,
            // not Generation.
            return m_table.FindAll(info => info.UnlockGeneration == 0 || IsUnlockGeneration(info.UnlockGeneration));
        }


        public int ComputeCurrentUnlockMandragoraCount()
        {
            var list = FindCurrentUnlockMandragoraList();
            return list.Count;
        }


        public List<int> FindCropedMandragoraList()
        {
            var retList = new List<int>();
            // Returns IDs in dictionary order; they come from the save data, so they may include
            // IDs that are not in the table.
            foreach (var db in SaveSystem.SaveVariable.Instance.CropMandragoraList) {
                if (db.Value.Count <= 0) {
                    continue;
                }

                retList.Add(db.Key);
            }

            return retList;
        }


        public bool IsUnlockGeneration(int i_generation)
        {
            if (!m_unlockGenerationList.ContainsKey(i_generation)) {
                return true;
            }
            return m_unlockGenerationList[i_generation];
        }


        public bool IsCroped(int i_id)
        {
            var cropDB = SaveSystem.SaveVariable.Instance.CropMandragoraList;
            // An ID with no saved record counts as not cropped.
            if (!cropDB.ContainsKey(i_id)) {
                return false;
            }

            return cropDB[i_id].Count > 0;
        }


        public List<int> GetIDList()
        {
            var idList = new List<int>();

            // IDs in table order; LoadAssetFile passes this list to CropStorage.
            m_table.ForEach(info => idList.Add(info.ID));

            return idList;
        }
    }
}
