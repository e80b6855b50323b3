// [B] Launch: title, terms, prologue, the save across launches, the loading object, the GUID failure, sound, ads, fades.
using Gameplay.Initializer;
using UnityEngine;
using Xunit;

namespace Hamugora.Tests
{
    public class BootTests
    {
        [Fact]
        public void A_new_player_goes_from_the_title_through_terms_and_prologue_to_the_field()
        {
            var game = new GameRun();
            string log = game.Do("wait 3");
            Assert.Contains("\"Version 1.0\"", game.Show());
            Assert.Contains("Start(Clone)  <title_start>  [tap]", game.Show());
            Assert.Contains("Sound: loop Field", log);

            game.Do("tap Start(Clone)", "wait 2");
            Assert.Contains("TermsWindow(Clone)", game.Show());

            log = game.Do("tap Agree", "wait 2");
            Assert.Contains("Sound: loop Prologue", log);
            string screen = game.Show();
            Assert.Contains("#_Text x7", screen);
            Assert.Contains("\"むかしむかし、\\nある星に\"", screen);

            game.Do("tap End", "wait 3");
            Assert.Contains("FieldTutorialMainMenu(Clone)", game.Show());
            Assert.Equal(Tutorial.ETutorialStep.GoFarm, SaveSystem.SaveVariable.Instance.TutorialStep);
        }

        [Fact]
        public void The_fade_covers_the_screen_while_the_state_changes()
        {
            var game = new GameRun();
            game.Do("wait 3", "tap Start(Clone)", "wait 0.3");
            var fade = game.Find<UISprite>("Fade");
            Assert.True(fade.enabled && fade.alpha > 0f);
            game.Do("wait 2");
            Assert.False(fade.enabled);
        }

        [Fact]
        public void Pressing_the_loading_object_speeds_its_animation_up_until_released()
        {
            var game = new GameRun();
            game.Do("wait 0.1");
            var animation = game.Find<UISpriteAnimation>("Loading(Clone)");
            int speed = animation.framesPerSecond;
            game.Do("press Loading(Clone)");
            Assert.Equal(speed * 3, animation.framesPerSecond);
            game.Do("release");
            Assert.Equal(speed, animation.framesPerSecond);
        }

        [Fact]
        public void Without_a_GUID_the_title_asks_for_the_net_and_closing_it_quits()
        {
            try
            {
                var game = new GameRun(null, path => HamugoraGameServerLib.s_unreachable = true);
                game.Do("wait 3");
                Assert.Contains("ネットに繋がった状況で", game.Show());
                game.Do("tap Frame", "wait 2");
                Assert.True(game.Session.Quit);
            }
            finally
            {
                HamugoraGameServerLib.s_unreachable = false;
            }
        }

        [Fact]
        public void A_second_launch_loads_the_save_and_a_save_of_another_version_shows_the_update_notice()
        {
            var game = GameRun.AfterTutorial(321);
            game.ToField();
            Assert.Contains("\"321 ひき\"", game.Show());
            game = game.Relaunch();
            game.Do("wait 3");
            Assert.DoesNotContain("UpdateVersionWindow", game.Show());
            Assert.Equal(321UL, SaveSystem.SaveVariable.Instance.HamsterCount);

            game = game.Relaunch(path => { PlayerPrefs.SetString("SaveVersionString", "0.9"); PlayerPrefs.Save(); });
            game.Do("wait 3");
            Assert.Contains("アップデート", game.Show());
            Assert.Equal("1.0", SaveSystem.SaveVariable.Instance.SaveVersionString);
        }

        [Fact]
        public void Each_state_plays_its_bgm_and_asks_for_its_ad()
        {
            var game = GameRun.AfterTutorial();
            string log = game.ToField();
            Assert.Contains("Ad: None", log);
            Assert.Contains("Ad: Field", log);
            Assert.Contains("Flurry: PageVisit", log);
            log = game.Do("tap Farm", "wait 2");
            Assert.Contains("Ad: Farm", log);
        }

        [Fact]
        public void A_table_line_with_too_few_fields_is_skipped()
        {
            Fresh.Statics();
            GameSystem.CountMessageTable.Instance.LoadAssetFile(Fresh.Text("# counts\n0,見習い\nnot a row\n100,名人\n"));
            Assert.Equal("見習い", GameSystem.CountMessageTable.Instance.GetMessage(5));
            Assert.Equal("見習い", GameSystem.CountMessageTable.Instance.GetMessage(99));
            Assert.Equal("名人", GameSystem.CountMessageTable.Instance.GetMessage(100));
        }
    }
}
