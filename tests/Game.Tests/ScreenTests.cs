// [F] Picture book, Help, Credit, Statistics and Ending screens.
using System;
using GameSystem;
using SaveSystem;
using Sound;
using UnityEngine;
using Vallara;
using Xunit;

namespace Hamugora.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Builds a save past the tutorial with 300 hamsters and lets i_save write extra
        /// PlayerPrefs before the launch reads them. It then goes from the title to the Field and
        /// through the Farm into the picture book catalog, and each wait gives a screen change time
        /// to finish before the next tap.
        /// </summary>
        static GameRun ToBook(Action i_save)
        {
            var game = GameRun.AfterTutorial(300, i_save);
            game.ToField();
            game.Do("tap Farm", "wait 2", "tap PictureBook", "wait 2");
            return game;
        }

        [Fact]
        public void The_catalog_pages_four_cards_of_the_unlocked_mandragoras_with_silhouettes_for_the_unharvested()
        {
            // A CropCount_1 of 1 marks only the first kind as harvested.
            var game = ToBook(() => PlayerPrefs.SetInt("CropCount_1", 1));
            string screen = game.Show();
            // The first page holds four cards. Card 1 shows its sprite plainly and card 2 shows
            // its sprite drawn black as a silhouette. The three unharvested cards show the name
            // "???".
            Assert.Contains("#_Card x4", screen);
            Assert.Contains("Character  <mandra001_run_00>", screen);
            Assert.Contains("Character  <mandra002_run_00 black>", screen);
            Assert.Contains("Name  \"???\"  (x3)", screen);
            // With only the first generation unlocked, the catalog has a single page.
            Assert.Equal("1", game.Find<UILabel>("Page/Max").text);

            // the whole first generation harvested (and its event seen) unlocks the second: two pages
            game = ToBook(() =>
            {
                // Ids 1 through 4 are the four cards of the first page.
                for (int id = 1; id <= 4; ++id)
                {
                    PlayerPrefs.SetInt("CropCount_" + id, 1);
                }
                PlayerPrefs.SetInt("EventFlags_00", 1);
            });
            Assert.Equal("2", game.Find<UILabel>("Page/Max").text);
            // Paging replaces the cards. The fifth kind shows as a silhouette because no crop of
            // it is counted, and the first kind's plain card is gone.
            game.Do("tap Next", "wait 0.5");
            Assert.Equal("2", game.Find<UILabel>("Page/Current").text);
            Assert.Contains("<mandra005_run_00 black>", game.Show());
            Assert.DoesNotContain("<mandra001_run_00>", game.Show());

            // two kinds only: one page holds both, and paging stays on it
            game = GameRun.AfterTutorial(300);
            game.ToField();
            // Reaches MandragoraTable's private m_table list through reflection, because the list
            // has no public setter.
            var table = (System.Collections.Generic.List<Mandragora.MandragoraInformation>)typeof(Mandragora.MandragoraTable)
                .GetField("m_table", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Mandragora.MandragoraTable.Instance);
            // The list is trimmed in place after reaching the Field and before the catalog opens,
            // so the catalog builds its pages from two entries.
            table.RemoveAll(info => info.ID > 2);
            // The log of opening the catalog and tapping Next must hold no exception, even though
            // the only page is partly filled.
            Assert.DoesNotContain("Exception", game.Do("tap Farm", "wait 2", "tap PictureBook", "wait 2", "tap Next", "wait 0.5"));
            Assert.Equal("1", game.Find<UILabel>("Page/Max").text);
        }

        [Fact]
        public void An_unharvested_card_gives_its_hint_and_a_harvested_one_its_detail()
        {
            // Shift binds tighter than |, so this stores 3 with the top bit set, which is negative
            // as an int. The detail later shows a value of 3, so that bit is not part of the
            // displayed count.
            var game = ToBook(() => PlayerPrefs.SetInt("CropCount_2", 3 | 1 << 31));
            // Tapping the unharvested card 3 logs a description event for number 3 and shows its
            // hint text.
            string log = game.Do("tap 003_Card", "wait 1");
            Assert.Contains("Flurry: MandoragoraDescription 3", log);
            Assert.Contains("\"昼間の\\nふつうの\\nたねで\\n出やすい。\"", game.Show());
            // Frame closes the hint. Card 2 is harvested, so tapping it opens its detail.
            game.Do("tap Frame", "wait 1", "tap 002_Card", "wait 1");
            string screen = game.Show();
            Assert.Contains("Name  \"ダイコン\"", screen);
            Assert.Contains("Value  \"3\"", screen);
            // Two filled stars and three black ones make five star slots in all.
            Assert.Contains("(each)  <rare_star>  (x2)", screen);
            Assert.Contains("(each)  <rare_star black>  (x3)", screen);
            // Viewing the detail clears this kind's new flag in the save.
            Assert.False(SaveVariable.Instance.CropMandragoraList[2].NewFlag);
            // Close goes back to the catalog, and Field leaves the picture book for the field
            // menu.
            game.Do("tap Close", "wait 1");
            Assert.Contains("PictureBookCatalogMenu(Clone)", game.Show());
            game.Do("tap Field", "wait 2");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void Help_leads_to_each_page_and_its_how_to_pages_complete_their_norm()
        {
            var game = GameRun.AfterTutorial(300);
            game.ToField();
            game.Do("tap Help", "wait 2", "tap HowTo", "wait 1");
            // Only the log of this tap is checked, so the norm must complete when the search
            // how-to opens.
            string log = game.Do("tap HowToSearch", "wait 1");
            Assert.Contains("Flurry: TaskCompleted Tutorial_02", log);
            Assert.Contains("Capture  <howto_search_00>", game.Show());
            // The search how-to has three captures, 00 to 02. On the last page the Next button no
            // longer shows.
            game.Do("tap Next", "wait 0.5", "tap Next", "wait 0.5");
            Assert.Contains("Capture  <howto_search_02>", game.Show());
            Assert.DoesNotContain("Next", game.Show());
            // Two Returns lead back to the Help menu and then into the terms list.
            game.Do("tap Return", "wait 1", "tap Return", "wait 1", "tap TermSelect", "wait 1", "tap PrivacyPolicy", "wait 1");
            Assert.Contains("PrivacyPolicyWindow(Clone)", game.Show());
            // Frame closes the privacy window before the terms window is opened.
            game.Do("tap Frame", "wait 1", "tap Term", "wait 1.5");
            Assert.Contains("TermsWindow(Clone)", game.Show());
            // Agree closes the terms window, Return goes back to Help, and Message opens the
            // update information.
            game.Do("tap Agree", "wait 1.5", "tap Return", "wait 1", "tap Message", "wait 1.5");
            Assert.Contains("UpdateInformationWindow(Clone)", game.Show());
            game.Do("tap Frame", "wait 1.5", "tap Support", "wait 1");
            // Only the output of this second Support tap is checked for the OpenURL line.
            Assert.Contains("OpenURL https://support.example/", game.Do("tap Support"));
            game.Do("tap Return", "wait 1", "tap Prologue", "wait 2");
            Assert.Contains("Prologue(Clone)", game.Show());
            // Replaying the prologue from Help leaves the tutorial step at Complete.
            Assert.Equal(Tutorial.ETutorialStep.Complete, SaveVariable.Instance.TutorialStep);
        }

        [Fact]
        public void The_sound_options_switch_the_bgm_and_se_and_are_kept_after_a_relaunch()
        {
            var game = GameRun.AfterTutorial(300);
            game.ToField();
            // BGM and SE are each toggled once from their starting on state.
            game.Do("tap Help", "wait 2", "tap Option", "wait 1", "tap BGM", "tap SE");
            Assert.Equal("OFF", game.Find<UILabel>("BGM/Value").text);
            Assert.False(SingletonMonoBehaviour<SoundManger>.Instance.SEEnable);
            game.Do("tap Return", "wait 1");
            // Reopening the options and tapping SE again turns SE back on while BGM stays off.
            string log = game.Do("tap Option", "wait 1", "tap SE", "wait 0.5");
            Assert.True(SingletonMonoBehaviour<SoundManger>.Instance.SEEnable);

            // Relaunch quits this run and starts a new one on the same save folder, so only what
            // was stored survives.
            game = game.Relaunch();
            log = game.Do("wait 3");
            // No loop starts in the first 3 seconds, because the stored BGM setting is off. SE
            // stays on as it was left.
            Assert.DoesNotContain("Sound: loop", log);
            Assert.False(SingletonMonoBehaviour<SoundManger>.Instance.BGMEnable);
            Assert.True(SingletonMonoBehaviour<SoundManger>.Instance.SEEnable);
        }

        [Fact]
        public void The_credits_roll_the_credit_file_and_end_in_the_field()
        {
            var game = GameRun.AfterTutorial(300);
            game.ToField();
            // The credit text shows within 3 seconds. After 25 more seconds the roll returns to
            // the Field without any tap.
            game.Do("tap Help", "wait 2", "tap Credit", "wait 3");
            Assert.Contains("\"スタッフ\\n\\nハムゴラ\"", game.Show());
            game.Do("wait 25");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void The_statistics_show_the_saved_counters_and_the_play_time_with_this_session()
        {
            var game = GameRun.AfterTutorial(300, () =>
            {
                // The saved play time is split into top and bottom halves. Here the top half is 0
                // and the bottom half is 3725 seconds.
                PlayerPrefs.SetInt("PlayerKilledHamsterCount", 7);
                PlayerPrefs.SetInt("PlayTimeTop", 0);
                PlayerPrefs.SetInt("PlayTimeBottom", 3725);
            });
            game.ToField();
            // this launch began a minute ago
            GameVariable.GameEnterDate = DateTime.Now.AddSeconds(-60);
            game.Do("tap Norm", "wait 1.5", "tap Total", "wait 2");
            string screen = game.Show();
            // The kill count of 7 shows with its counter suffix.
            Assert.Contains("Param  \"7匹\"", screen);
            Assert.Contains("Param  \"1時間03分05秒\"", screen);
            // Farm on the statistics screen leads to the farm menu.
            game.Do("tap Farm", "wait 2");
            Assert.Contains("FarmMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void An_ending_event_plays_the_staff_roll_and_returns_to_the_field()
        {
            // The test expects a count of a hundred million hamsters to start the ending event
            // once the Field is reached.
            var game = GameRun.AfterTutorial(100000000);
            game.ToField();
            game.Do("wait 1", "tap Frame", "wait 1", "tap Frame", "wait 3");
            // The whole log is read, not just the last Do, so the loop line counts even if it was
            // printed during ToField.
            string log = game.Log;
            Assert.Contains("Sound: loop Ending", log);
            Assert.Contains("\"地球は\\nハムスターで\\nいっぱいに\\nなりました\\n\\nおめでとう！\"", game.Show());
            // Skip ends the staff roll, and the run returns to the field menu.
            game.Do("tap Skip", "wait 3");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
        }
    }
}
