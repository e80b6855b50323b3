/*
 * Holds the loaded random text sources, one per ETextType, and the hour ranges that define each
 * time zone. LoadAssetFile picks the parser for a type, loads the asset into it and stores it, and
 * GetRandomText later asks that parser for a text. LoadTimeZoneAssetFile fills the hour ranges
 * read by GetCurrentTimeZone. The date-weighted parsers call GetCurrentTimeZone when choosing a
 * text, so the time zones affect their picks only once that asset is loaded.
 */
using System.Collections.Generic;
using Vallara;
using UnityEngine;
using System;

namespace GameSystem
{
    class TextTable : Singleton<TextTable>
    {
        public enum ETextType
        {
            LuckyItem = 0,

            Adage,

            Menu,

            Tweet,

            WebSearch,
        }

        Dictionary<ETextType, HamTextInformationBase> m_textInfoTable = new Dictionary<ETextType, HamTextInformationBase>();

        /// <summary>
        /// Values 0 to 3 serve both as time zone indexes in the odds arrays and as line indexes in
        /// the time zone asset.
        /// </summary>
        public enum ETimeZone
        {
            Morning=0,
            Daytime,
            Night,
            Midnight,
        }

        enum ETimeZoneFormat
        {
            Start=0,

            End,
        }

        /// <summary>
        /// Hour range [Start, End) for one zone; a Start greater than End means the range wraps
        /// past midnight.
        /// </summary>
        class TimeZoneInfo
        {
            public ETimeZone TimeZone { get; private set; }
            public int Start { get; private set; }
            public int End { get; private set; }

            public TimeZoneInfo(ETimeZone i_zone, int i_start, int i_end)
            {
                TimeZone = i_zone;
                Start = i_start;
                End = i_end;
            }
        }

        List<TimeZoneInfo> m_timeZoneList = new List<TimeZoneInfo>();

        private TextTable()
        {
        }

        /// <summary>
        /// 整形済みファイルを読み込み
        /// ランダムテキスト情報のデータベースを作成する
        /// </summary>
        /// <param name="i_asset">整形済みファイル</param>
        /// <param name="i_type">ランダムテキストの種類</param>
        public void LoadAssetFile(TextAsset i_asset, ETextType i_type)
        {
            HamTextInformationBase information = null;
            // Menu and Tweet get date-weighted parsers; every other type gets
            // DefaultHamTextInformation.
            switch (i_type)
            {
                case ETextType.Menu:
                    information = new MenuHamTextInformation();
                    break;
                case ETextType.Tweet:
                    information = new DateHamTextInformation();
                    break;
                default:
                    information = new DefaultHamTextInformation();
                    break;
            }

            //読み込み
            information.Load(i_asset);

            // Dictionary.Add throws ArgumentException if the same type is loaded a second time.
            m_textInfoTable.Add(i_type, information);
        }

        public void LoadTimeZoneAssetFile(TextAsset i_asset){
            VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");

            // Clearing first makes a reload replace the ranges instead of adding to them.
            m_timeZoneList.Clear();

            string str = i_asset.text;

            string[] strArray = str.Split('\n');
            VallaraDebug.Assert(strArray.Length >= Enum.GetValues(typeof(ETimeZone)).Length, "Invalid time zone asset!");

            // Line i of the asset holds 'start,end' for the zone with value i, so the lines run
            // Morning, Daytime, Night, Midnight; lines after the fourth are ignored.
            foreach (var enumData in Enum.GetValues(typeof(ETimeZone))){
                string timeZone = strArray[(int)enumData];

                string[] timeZoneArray = timeZone.Split(',');
                VallaraDebug.Assert(timeZoneArray.Length >= Enum.GetValues(typeof(ETimeZoneFormat)).Length, "Invalid time zone asset!");

                // int.Parse throws FormatException if a field is not a whole number.
                int start = int.Parse(timeZoneArray[(int)ETimeZoneFormat.Start]);
                int end = int.Parse(timeZoneArray[(int)ETimeZoneFormat.End]);
                m_timeZoneList.Add( new TimeZoneInfo((ETimeZone)enumData,start,end));
            }
        }
       

        /// <summary>
        /// ランダムテキストの生成
        /// </summary>
        /// <param name="i_type">ハムタロウテキストデータ</param>
        public string GetRandomText(ETextType i_type)
        {
            VallaraDebug.Assert(m_textInfoTable.ContainsKey(i_type),"Not found textData! type="+i_type);

            // For a type that was never loaded, the indexer throws KeyNotFoundException.
            return m_textInfoTable[i_type].GetText();
        }
        /// <summary>
        /// 現在の時間帯を取得
        /// </summary>
        /// <returns>現在の時間帯</returns>
        public ETimeZone GetCurrentTimeZone(){
            int hour;
            int start, end;

            DateTime now = DateTime.Now;
            hour = now.Hour;

            // Zones are tested in list order and the first match wins, so overlapping ranges
            // resolve to the earlier zone.
            foreach (var timeZoneInfo in m_timeZoneList){
                start = timeZoneInfo.Start;
                end = timeZoneInfo.End;

                if (start <= end)
                {
                    // Plain range with the end excluded: 6,11 matches hours 6 to 10. A Start equal
                    // to End matches no hour.
                    if (start <= hour && hour < end)
                    {
                        return timeZoneInfo.TimeZone;
                    }
                }
                else
                {
                    // Wrapping range: 22,5 matches hours 22, 23 and 0 to 4.
                    if (start <= hour || hour < end)
                    {
                        return timeZoneInfo.TimeZone;
                    }
                }
            }
            // Returned when no range contains the hour, including before the time zone asset is
            // loaded.
            return ETimeZone.Daytime;
        }
    }
}
