// [C] The Field: hamsters, shaking into ham text, searches, sharing, web search, feast, events, wipeout, record.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GameSystem;
using Mandragora;
using SaveSystem;
using UnityEngine;
using Xunit;

namespace Hamugora.Tests
{
    public class FieldTests
    {
        static SaveVariable Save => SaveVariable.Instance;

        [Fact]
        public void Hamsters_spawn_to_the_count_up_to_the_cap_and_the_count_box_alternates_with_its_title()
        {
            var game = GameRun.AfterTutorial(12345);
            game.ToField();
            Assert.Equal(600, GameVariable.SpawnHamsterAIs.Count);
            Assert.Contains("\"12,345 ひき\"", game.Show());
            game.Do("wait 3");
            Assert.Contains("\"" + CountMessageTable.Instance.GetMessage(12345) + "\"", game.Show());
        }

        [Fact]
        public void Holding_a_finger_on_the_field_squashes_the_hamsters_under_it()
        {
            var game = GameRun.AfterTutorial(3000);
            game.ToField();
            game.Do("touch 320 600", "wait 2", "release");
            Assert.True(Save.PlayerKilledHamsterCount > 0);
            Assert.Equal(3000UL - (ulong)Save.PlayerKilledHamsterCount, Save.HamsterCount);
        }

        [Fact]
        public void Shaking_sends_the_hamsters_to_the_dots_of_the_ham_text_and_some_die()
        {
            var game = GameRun.AfterTutorial(3000);
            game.ToField();
            game.Do("tap Ana", "wait 1", "tap LuckyItem", "wait 1");
            string text = CharacterFontTable.Instance.Text;
            Assert.False(string.IsNullOrEmpty(text));
            game.Do("shake 3", "wait 6");
            var font = GameVariable.SpawnHamsterAIs.Where(ai => ai.IsFont()).ToList();
            Assert.True(font.Count > 100);
            var dots = Dots();
            Assert.All(font, ai => Assert.Contains(new Vector2(ai.transform.localPosition.x, ai.transform.localPosition.y), dots));
            Assert.True(Save.DeadSearchHamsterCount > 0);
        }

        [Fact]
        public void Pinching_zooms_the_field()
        {
            var game = GameRun.AfterTutorial(100);
            game.ToField();
            Transform field = game.Find<Transform>("FieldManager(Clone)/Panel/Field");
            float before = field.localScale.x;
            game.Do("pinch 300", "wait 0.5");
            Assert.True(field.localScale.x > before);
        }

        [Fact]
        public void Zoomed_in_a_drag_pans_the_field_to_squash_hamsters_past_the_screen_edge_and_zoomed_out_it_stays_put()
        {
            var game = GameRun.AfterTutorial(3000);
            game.ToField();
            game.Do("pinch 600", "wait 0.1", "pinch 600", "wait 0.1");
            // the hamster furthest right stands past the right edge of the screen, out of a finger's reach
            Character.HamsterAI far = GameVariable.SpawnHamsterAIs.OrderByDescending(ai => ai.transform.position.x).First();
            Vector3 p = far.transform.position;
            Assert.True(p.x > 320);
            game.Do(string.Format("touch 639 {0}", 568 + p.y), "wait 2", "release", "wait 1");
            Assert.False(far == null);
            game.Do("touch 320 600", "move 20 600", "release", "wait 0.1");
            p = far.transform.position;
            Assert.InRange(p.x, -320f, 320f);
            game.Do(string.Format("touch {0} {1}", 320 + p.x, 568 + p.y), "wait 2", "release", "wait 1");
            Assert.True(far == null);

            Transform panel = game.Find<Transform>("FieldManager(Clone)/Panel"), field = game.Find<Transform>("FieldManager(Clone)/Panel/Field");
            for (int i = 0; i < 10 && field.localScale.x > 0.25f; ++i)
            {
                game.Do("pinch -300", "wait 0.1");
            }
            game.Do("touch 320 600", "move 20 600", "release", "wait 0.1");
            Assert.Equal(0f, panel.localPosition.x);
        }

        [Fact]
        public void The_whistle_lines_every_hamster_up_and_completes_its_norm()
        {
            var game = GameRun.AfterTutorial(3000);
            game.ToField();
            game.Do("tap Ana", "wait 1", "tap Adage", "wait 1");
            string log = game.Do("tap AutoOrder", "wait 6");
            Assert.Contains("Sound: play Whistle", log);
            Assert.Contains("Flurry: TaskCompleted Tutorial_01", log);
            Assert.All(GameVariable.SpawnHamsterAIs, ai => Assert.True(ai.IsFont()));
            // more hamsters than dots: every dot is taken, and the text stays complete
            Assert.Equal(Dots().Count, GameVariable.SpawnHamsterAIs.Select(ai => new Vector2(ai.transform.localPosition.x, ai.transform.localPosition.y)).Distinct().Count());
            Assert.True(CharacterFontTable.Instance.IsCompleteText());
        }

        /// <summary>Every dot of the ham text on the field.</summary>
        static System.Collections.Generic.HashSet<Vector2> Dots()
        {
            var fonts = (System.Collections.Generic.List<CharacterFontInformation>)typeof(CharacterFontTable)
                .GetField("m_fieldFontList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CharacterFontTable.Instance);
            var dots = new System.Collections.Generic.HashSet<Vector2>();
            fonts.ForEach(font => Enumerable.Range(0, font.DotCount).ToList().ForEach(i => dots.Add(font.GetDotPosition(i))));
            return dots;
        }

        [Fact]
        public void Each_search_draws_a_text_of_its_kind_and_counts()
        {
            var game = GameRun.AfterTutorial(500);
            game.ToField();
            string log = game.Do("tap Ana", "wait 1", "tap LuckyItem", "wait 1", "tap Repeat", "wait 1");
            Assert.Equal(2, Regex(log, "Flurry: HamQuote LuckyItem"));
            Assert.Equal(2, Save.HamSearchCountList[TextTable.ETextType.LuckyItem]);
            foreach (string kind in new[] { "Adage", "Menu", "HamTweet" })
            {
                log = game.Do("tap PullDownButton", "wait 0.5", "tap " + kind, "wait 1");
                Assert.Contains("Flurry: HamQuote " + (kind == "HamTweet" ? "Tweet" : kind), log);
                Assert.True(CharacterFontTable.Instance.ValidText);
            }
            Assert.Equal(1, Save.HamSearchCountList[TextTable.ETextType.Tweet]);
        }

        [Fact]
        public void Sharing_hands_the_text_to_twitter_and_facebook_and_counts_the_virality()
        {
            var game = GameRun.AfterTutorial(500);
            game.ToField();
            game.Do("tap Ana", "wait 1", "tap Menu", "wait 1");
            string text = CharacterFontTable.Instance.Text;
            string log = game.Do("tap Twitter", "tap FaceBook");
            Assert.Contains("Tweet: ハムスターのこんだて 「" + text + "」 #ハムゴラ", log);
            Assert.Contains("Facebook feed: ", log);
            Assert.Contains("「" + text + "」", log.Substring(log.IndexOf("Facebook feed: ", StringComparison.Ordinal)));
            Assert.Equal(2UL, Save.ViralityActionCount);
            Assert.Equal(DateTime.Now.Date, Save.LastViralityDate.Date);
        }

        [Fact]
        public void Web_search_turns_the_first_headline_the_font_can_spell_from_the_site_into_ham_text()
        {
            const string FEED = "<?xml version=\"1.0\"?><rss><channel><title>n</title>"
                + "<item><title>漢字だけの見出し</title><link>http://localhost:18181/a1</link></item>"
                + "<item><title>ハムスターがうちゅうへ</title><link>http://localhost:18181/a2</link></item>"
                + "<item><title>よそのサイト</title><link>http://example.org/a3</link></item></channel></rss>";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://localhost:18181/");
                server.Start();
                var serving = new Thread(() =>
                {
                    try
                    {
                        while (server.IsListening)
                        {
                            HttpListenerContext context = server.GetContext();
                            byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/rss.xml" ? FEED : "");
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (HttpListenerException)
                    {
                    }
                });
                serving.Start();
                var game = GameRun.AfterTutorial(500);
                game.ToField();
                game.Do("tap Ana", "wait 1", "tap WebTab", "wait 1", "tap WebSearch", "wait 2");
                Assert.Equal("ハムスターがうちゅうへ", CharacterFontTable.Instance.Text);
                Assert.Equal(1, Save.HamSearchCountList[TextTable.ETextType.WebSearch]);
                game.Do("tap AutoOrder", "wait 6");
                string log = game.Do("tap WebJump");
                Assert.Contains("OpenURL http://localhost:18181/a2", log);
                server.Stop();
            }
        }

        [Fact]
        public void Web_search_without_an_answer_shows_the_connection_error()
        {
            var game = GameRun.AfterTutorial(500);
            game.ToField();
            game.Do("tap Ana", "wait 1", "tap WebTab", "wait 1", "tap WebSearch", "wait 7");
            Assert.Contains("通信エラー", game.Show());
        }

        [Fact]
        public void The_title_shows_the_noah_banner_and_the_noah_button_opens_the_offer_wall_for_this_install()
        {
            var game = GameRun.AfterTutorial(500);
            Assert.Contains("Noah: banner S_MULTIPLE shown", game.Do("wait 2"));
            Assert.Contains("Noah: banner closed", game.Do("tap Start(Clone)", "wait 1.5", "tap Agree", "wait 2.5"));
            Assert.Contains("Noah  <btn_noah>  [tap]", game.Show());
            string guid = GameSystem.Social.NoahManager.Instance.GUID;
            Assert.Equal(guid, PlayerPrefs.GetString("HamugoraGameServerLib_GUID"));
            Assert.Contains("Noah: offer wall opened for " + guid, game.Do("tap Noah", "wait 1"));
            Assert.Equal(500UL, Save.HamsterCount);
        }

        [Fact]
        public void The_feast_turns_the_harvest_reserve_into_hamsters()
        {
            var game = GameRun.AfterTutorial(100, () => PlayerPrefs.SetInt("CropStorage_001", 2));
            game.Do("wait 2", "tap Start(Clone)", "wait 1.5");
            ulong reserve = CropStorage.Instance.ComputeReserveAddCount();
            Assert.InRange(reserve, 200UL, 400UL);
            game.Do("tap Agree", "wait 2");
            Assert.Contains("FieldEatCutInMenu(Clone)", game.Show());
            Assert.Contains("History_001", game.Show());
            game.Do("wait 8");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
            Assert.Equal(100UL + reserve, Save.HamsterCount);
            Assert.Equal(reserve, Save.AddHamsterCount);
            Assert.Equal(0UL, CropStorage.Instance.ComputeReserveAddCount());

            // a menu without a shot field, which it allows, still counts up and ends
            game = GameRun.AfterTutorial(100, () => PlayerPrefs.SetInt("CropStorage_001", 2));
            var menu = ((GameObject)Resources.Load("Field/Menu/EatCutIn")).GetComponent<UI.FieldEatCutInMenu>();
            typeof(UI.FieldEatCutInMenu).GetField("m_shotField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(menu, null);
            game.ToField();
            game.Do("wait 8");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void A_noah_reward_becomes_hamsters_and_is_used_up()
        {
            var game = GameRun.AfterTutorial(100, () => PlayerPrefs.SetFloat("NoahRewardPoint", 0.000005f));
            game.ToField();
            Assert.Contains("流れ着いた", game.Show());
            game.Do("tap Frame", "wait 1", "tap Frame", "wait 2");
            Assert.Equal(600UL, Save.HamsterCount);
            Assert.Equal(0f, Save.NoahRewardPoint);
        }

        [Fact]
        public void An_event_reached_in_play_shows_its_messages_and_sets_its_ham_text()
        {
            var game = GameRun.AfterTutorial(900);
            game.ToField();
            CropStorage.Instance.AddCropStorage(5);
            game.Do("tap Farm", "wait 2", "tap Field", "wait 3");
            Assert.Contains("1000匹を", game.Show());
            game.Do("tap Frame", "wait 1.5");
            Assert.Contains("おいわい", game.Show());
            game.Do("tap Frame", "wait 1.5");
            Assert.Equal("せんびき", CharacterFontTable.Instance.Text);
            Assert.Contains("FieldMainMenu(Clone)", game.Show());

            // a save event is flagged by its ID, which need not follow on from the others
            EventTable.Instance.LoadSaveEventAssetFile(Fresh.Text("32,E003,HamsterCount:1000,\n"));
            Assert.Equal(32, EventTable.Instance.FindCompleteEvent().ID);
            EventTable.Instance.ShowedEvent(32, EventTable.EEventType.Save);
            Assert.Null(EventTable.Instance.FindCompleteEvent());
        }

        [Fact]
        public void Wiping_out_from_help_bombs_every_hamster_not_in_the_text()
        {
            var game = GameRun.AfterTutorial(300);
            game.ToField();
            game.Do("tap Help", "wait 2", "tap Wipeout", "wait 2.5");
            Assert.Contains("BombWindow(Clone)", game.Show());
            string log = game.Do("tap Yes", "wait 8");
            Assert.Contains("Sound: play Meteor", log);
            Assert.Contains("Flurry: HamstarVanish", log);
            Assert.Equal(300UL, Save.BombHamsterCount);
            Assert.Equal(0UL, Save.HamsterCount);
        }

        [Fact]
        public void The_field_buttons_go_to_the_farm_help_and_back_to_the_title()
        {
            var game = GameRun.AfterTutorial(100);
            game.ToField();
            game.Do("tap Farm", "wait 2");
            Assert.Contains("FarmMainMenu(Clone)", game.Show());
            game.Do("tap Field", "wait 2", "tap Help", "wait 2");
            Assert.Contains("HelpMainMenu(Clone)", game.Show());
            game.Do("tap Return", "wait 2", "back", "wait 2");
            Assert.Contains("Start(Clone)", game.Show());
        }

        [Fact]
        public void The_record_button_starts_stops_and_shares_a_recording()
        {
            var game = GameRun.AfterTutorial(100);
            game.ToField();
            game.Do("tap RecordButton", "wait 1");
            Assert.Contains("RecordStartWindow(Clone)", game.Show());
            Assert.Contains("Everyplay: StartRecording", game.Do("tap Start", "wait 1"));
            game.Do("tap RecordButton", "wait 1");
            Assert.Contains("RecordFinishWindow(Clone)", game.Show());
            string log = game.Do("tap Upload", "wait 1");
            Assert.Contains("Everyplay: share the recording Message=ハムゴラの日常", log);
            Assert.Contains("Everyplay: StopRecording", log);
        }

        [Fact]
        public void A_dated_text_is_drawn_only_from_the_odds_of_this_weekday_and_time_zone()
        {
            Fresh.Statics();
            int hour = DateTime.Now.Hour;
            // only the Night zone holds the present hour
            TextTable.Instance.LoadTimeZoneAssetFile(Fresh.Text("99,99\n99,99\n" + hour + "," + (hour + 1) + "\n99,99\n"));
            int now = (int)DateTime.Now.DayOfWeek * 4 + (int)TextTable.ETimeZone.Night;
            string hit = "あたり", miss = "はずれ";
            for (int i = 0; i < 28; ++i)
            {
                hit += "|" + (i == now ? 1 : 0);
                miss += "|" + (i == now ? 0 : 50);
            }
            TextTable.Instance.LoadAssetFile(Fresh.Text(miss + "\n" + hit + "\n"), TextTable.ETextType.Tweet);
            for (int i = 0; i < 20; ++i)
            {
                Assert.Equal("あたり", TextTable.Instance.GetRandomText(TextTable.ETextType.Tweet));
            }
        }

        static int Regex(string i_text, string i_pattern)
        {
            return System.Text.RegularExpressions.Regex.Matches(i_text, System.Text.RegularExpressions.Regex.Escape(i_pattern)).Count;
        }
    }
}
