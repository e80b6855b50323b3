/*
 * Picks a text at random, weighted by odds that depend on the current day of the week and time
 * zone. Load splits the asset into lines. SetDataTextList turns each line into a DataTextInfo
 * holding one odds value per [day, time zone] slot. ComputeSumOdds adds every entry's odds into
 * m_sumOdds slot by slot. GetRandomDateText then draws a number below the current slot's total and
 * walks the list to find the entry that number falls in. Load has to run before GetText, because
 * the list and totals start empty.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Vallara;

namespace GameSystem
{
    class DateHamTextInformation : HamTextInformationBase
    {
        /// <summary>
        /// Entries in file order; selection walks them in this order, so an entry's position
        /// decides which draws land on it.
        /// </summary>
        List<DataTextInfo> m_dateTextList = new List<DataTextInfo>();
        /// <summary>
        /// Total odds for each [day, time zone] slot, indexed like every entry's OddsList; the
        /// constructor sizes it from the enum counts and zeroes it.
        /// </summary>
        protected int[,] m_sumOdds;

        public DateHamTextInformation(){
            int weekSum = Enum.GetValues(typeof(DayOfWeek)).Length;
            int timeSum = Enum.GetValues(typeof(TextTable.ETimeZone)).Length;
            m_sumOdds = new int[weekSum,timeSum];
            for(int i=0;i<weekSum;i++){
                for (int j = 0; j < timeSum; j++)
                {
                    m_sumOdds[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Each '\n'-separated line goes through SetDataTextList, which skips lines with too few
        /// fields. The totals are computed once, over the finished list.
        /// </summary>
        public override void Load(TextAsset i_asset)
        {
            VallaraDebug.NullAssert(i_asset,"Not set i_asset!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text),"Invalid i_asset!");

            string str = i_asset.text;

            //テキストをパース
            string[] strArray = str.Split('\n');
            foreach (string item in strArray)
            {
                //データテキストを設定
                SetDataTextList(m_dateTextList, item);
            }

            //合計オッズを計算
            ComputeSumOdds(m_dateTextList);
        }

        public override string GetText()
        {
            return GetRandomDateText(m_dateTextList);
        }

        /// <summary>
        /// Field positions within a line: the text is field 0, and the odds start at field 1.
        /// </summary>
        enum EFormat
        {
            Text = 0,

            OddsBit,
        }

        /// <summary>
        /// The day comes from the local clock. The time zone comes from TextTable, which returns
        /// Daytime when no loaded hour range matches.
        /// </summary>
        protected WeekDataInfo GetCurrentWeekData(){
            WeekDataInfo weekData = new WeekDataInfo();
            weekData.Week = DateTime.Now.DayOfWeek;
            weekData.TimeZone = Singleton<TextTable>.Instance.GetCurrentTimeZone();
            return weekData;
        }
        protected class WeekDataInfo
        {
            public DayOfWeek Week { get; set; }
            public TextTable.ETimeZone TimeZone { get; set; }
        }
        /// <summary>
        /// データテキストリストに設定
        /// </summary>
        /// <param name="io_list">設定リスト</param>
        /// <param name="i_format">フォーマット文字列</param>
        protected void SetDataTextList(List<DataTextInfo> io_list, string i_format)
        {
            //フォーマットを分割
            string[] strArray = i_format.Split('|');
            int weekSum = Enum.GetValues(typeof(System.DayOfWeek)).Length;
            int timeSum = Enum.GetValues(typeof(TextTable.ETimeZone)).Length;

            // A line needs the text plus one odds value per slot, which is 1 + 7 * 4 = 29
            // '|'-separated fields. Shorter lines, such as a blank last line, are skipped, and any
            // extra fields are ignored.
            if (strArray.Length < (int)EFormat.OddsBit + weekSum * timeSum)
            {
                return;
            }

            //テキストの生成
            DataTextInfo textInfo = new DataTextInfo();

            textInfo.Text = strArray[(int)EFormat.Text];
            for (int i = 0; i < weekSum;i++ )
            {
                for (int j = 0; j < timeSum;j++ ){
                    // Odds are stored day by day starting at Sunday, with four time zones per day.
                    // For example, Monday (1) at Night (2) reads field 1 + 2 + 1 * 4 = 7.
                    int index = ((int)EFormat.OddsBit) + j + (i*timeSum);
                     // int.Parse throws FormatException on a non-numeric field, which ends Load at
                     // that line.
                     textInfo.OddsList[i, j] = int.Parse(strArray[index]);
                }
            }
            io_list.Add(textInfo);
        }
        /// <summary>
        /// データ配列の合計を求める
        /// </summary>
        /// <param name="i_dateTextList">データ配列</param>
        protected void ComputeSumOdds(List<DataTextInfo> i_dateTextList)
        {
            int weekSum = Enum.GetValues(typeof(DayOfWeek)).Length;
            int timeSum = Enum.GetValues(typeof(TextTable.ETimeZone)).Length;
            // Adds to the existing totals rather than replacing them, so m_sumOdds must start at
            // zero and each list must be summed once.
            foreach (DataTextInfo item in i_dateTextList)
            {
                for (int i = 0; i < weekSum; i++)
                {
                    for (int j = 0; j < timeSum; j++)
                    {
                        m_sumOdds[i, j] += item.OddsList[i, j];
                    }
                }
            }
        }
        /// <summary>
        /// ランダムテキストの決定
        /// </summary>
        /// <param name="i_dateTextList">データ配列</param>
        /// <returns>決定したテキスト</returns>
        protected string GetRandomDateText(List<DataTextInfo> i_dateTextList)
        {
            WeekDataInfo weekData = GetCurrentWeekData();
            int week = (int)weekData.Week;
            int time = (int)weekData.TimeZone;
            //返すテキスト
            int select = m_sumOdds[week, time];
            // Unity's integer Random.Range excludes its upper bound, giving 0 to total - 1; with a
            // total of 0 it returns 0.
            select = UnityEngine.Random.Range(0, select);

            //テキストを決定
            foreach (var data in i_dateTextList)
            {
                // Walks the cumulative odds. With slot odds 3, 0, 5 (total 8), a draw of 2 stops
                // at the first entry. A draw of 4 goes 4-3=1, then 1-0=1, then 1-5=-4, and stops
                // at the third. An entry with odds 0 is never chosen.
                select -= data.OddsList[week, time];
                if (select < 0)
                {
                    return data.Text;
                }
            }

            // Reached only when the draw never goes negative, as when the slot total is 0; the
            // first entry's text is returned instead.
            VallaraDebug.WarningLog("Invalid compute textList!");
            return i_dateTextList[0].Text;
        }

        /// <summary>
        /// One parsed line: its text and its odds for each [day, time zone] slot, all zero until
        /// filled.
        /// </summary>
        protected class DataTextInfo
        {
            public int[,] OddsList { get; private set; }
            public string Text { get; set; }

            public DataTextInfo()
            {
                int weekSum = Enum.GetValues(typeof(DayOfWeek)).Length;
                int timeSum = Enum.GetValues(typeof(TextTable.ETimeZone)).Length;
                OddsList = new int[weekSum, timeSum];
                Text = string.Empty;
            }
        }
    }
}
