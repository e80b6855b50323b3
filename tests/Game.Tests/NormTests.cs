// [D] Norms and rewards: the norm menu, completion banners, unlocking and saving rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Norm;
using SaveSystem;
using UnityEngine;
using Xunit;

namespace Hamugora.Tests
{
    public class NormTests
    {
        /// <summary>A save with the four tutorial-side norms done: 10 + 10 + 10 + 10 points.</summary>
        static GameRun WithPoints()
        {
            // The action runs before launch and writes the preferences the save then loads.
            return GameRun.AfterTutorial(300, () =>
            {
                PlayerPrefs.SetInt("NormComplete_Tutorial", 7);
                PlayerPrefs.SetInt("NormComplete_KillHamster", 1);
                PlayerPrefs.SetInt("PlayerKilledHamsterCount", 1);
            });
        }

        [Fact]
        public void The_norm_menu_lists_shown_and_completed_norms_marks_new_ones_once_and_scores_the_points()
        {
            var game = WithPoints();
            game.ToField();
            game.Do("tap Norm", "wait 1.5");
            string screen = game.Show();
            Assert.Contains("\"早い種まき\"", screen);
            Assert.Contains("\"ぷちぷちっ\"", screen);
            Assert.Contains("NewMark  <new_mark>", screen);
            // Four completed norms at 10 points each make the 40 shown.
            Assert.Equal("40", game.Find<UILabel>("Score/Label").text);
            game.Do("tap CompletedTab", "wait 0.5");
            Assert.Contains("\"ぷちっ\"", game.Show());
            Assert.Contains("ClearMark  <norm_clear>", game.Show());

            game.Do("tap Return", "wait 1", "tap Norm", "wait 1.5");
            // The new marks are shown only on the first opening after the norms appear.
            Assert.DoesNotContain("NewMark", game.Show());
            game.Do("tap Return", "wait 1");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void Dragging_the_norm_list_up_brings_each_open_norm_into_view_until_the_last_row()
        {
            var game = GameRun.AfterTutorial(300);
            game.ToField();
            game.Do("tap Norm", "wait 1.5");
            // Reads the visible titles out of the screen dump, one for each line that starts with
            // Title.
            Func<IEnumerable<string>> shown = () => Regex.Matches(game.Show(), "\n\\s*Title  \"([^\"]*)\"").Select(m => m.Groups[1].Value);
            var first = shown().ToList();
            var seen = new HashSet<string>(first);
            // Every norm the table would show, across all categories, is what the list must
            // eventually reveal.
            var open = Enum.GetValues(typeof(ENormCategory)).Cast<ENormCategory>().SelectMany(c => NormTable.Instance.GetShowNormList(c)).Select(n => n.Title).ToList();
            // At first the list shows fewer titles than there are open norms, so scrolling is
            // needed to see the rest.
            Assert.True(seen.Count < open.Count);
            // pulled down past its top, it comes back when let go
            game.Do("touch 320 900", "move 320 400", "release", "wait 0.5");
            Assert.Equal(first.Take(5), shown().Take(5));
            for (int i = 0; i < 4; ++i)
            {
                // two rows (130 each) a drag
                game.Do("touch 320 400", "move 320 660", "release", "wait 0.5");
                seen.UnionWith(shown());
            }
            // Four drags of two rows each cover 8 more rows. The union of all titles seen must
            // equal the open set exactly, with nothing missing and nothing extra.
            Assert.Equal(open.OrderBy(t => t), seen.OrderBy(t => t));
        }

        [Fact]
        public void Doing_what_a_norm_asks_completes_it_with_a_banner_and_it_stays_done_after_a_relaunch()
        {
            var game = GameRun.AfterTutorial(3000);
            game.ToField();
            // Holding a touch for 2 seconds squashes hamsters, which completes the first kill norm
            // and raises its banner.
            string log = game.Do("touch 320 600", "wait 2", "release", "wait 0.5");
            Assert.Contains("Flurry: TaskCompleted KillHamster_00", log);
            Assert.Contains("\"ぷちっ\"", game.Show());
            Assert.Contains("ノルマ達成！", game.Show());
            // ten and more squashed: the norm the first one brings is done at once too
            Assert.True(SaveVariable.Instance.PlayerKilledHamsterCount >= 10);
            // The second kill norm's completion shows up in the same command's log.
            Assert.Contains("Flurry: TaskCompleted KillHamster_01", log);

            game = game.Relaunch();
            game.ToField();
            // After the relaunch both kill norms come back as completed, in table order.
            Assert.Equal(new[] { "ぷちっ", "ぷちぷちっ" }, NormTable.Instance.GetCompletedNormList(ENormCategory.KillHamster).ConvertAll(n => n.Title));
            game.Do("tap Norm", "wait 1.5", "tap CompletedTab", "wait 0.5");
            Assert.Contains("\"ぷちぷちっ\"", game.Show());
        }

        [Fact]
        public void Rewards_page_by_four_unlock_only_within_the_score_and_save_a_capture()
        {
            var game = WithPoints();
            game.ToField();
            game.Do("tap Norm", "wait 1.5", "tap RewardTab", "wait 0.5");
            Assert.Contains("RewardBox_00", game.Show());
            game.Do("tap NextPage", "wait 0.5");
            Assert.Contains("RewardBox_01", game.Show());
            Assert.DoesNotContain("RewardBox_00", game.Show());
            game.Do("tap PrevPage", "wait 0.5");

            // 60 points cost more than the 40 held: the button is off
            game.Do("tap Reward_02", "wait 0.5");
            Assert.False(game.Find<UIButton>("Unlock").isEnabled);
            Assert.False(Gameplay.FieldManager.Instance.gameObject.activeSelf);
            game.Do("tap Return", "wait 0.5", "tap Reward_01", "wait 0.5");
            string log = game.Do("tap Unlock", "wait 0.5");
            Assert.Contains("Flurry: RewardUnlocked 1", log);
            Assert.True(RewardTable.Instance.IsUnlockedReward(1));
            Assert.Contains("Screenshot: saved the view of Camera (reward_01)", game.Do("tap Save", "wait 0.5"));
            game.Do("tap Return", "wait 0.5");
            Assert.True(Gameplay.FieldManager.Instance.gameObject.activeSelf);
            // 40 points minus the unlock leaves 10, so reward 1 cost 30.
            Assert.Equal("10", game.Find<UILabel>("Score/Label").text);
            game = game.Relaunch();
            game.Do("wait 3");
            // The unlock survives a relaunch.
            Assert.True(RewardTable.Instance.IsUnlockedReward(1));

            // two rewards only: one box holds both, and paging stays on it
            game = WithPoints();
            game.ToField();
            // Reloads the reward table with only its first two lines.
            RewardTable.Instance.LoadAssetFile(Fresh.Text(string.Join("\n", ((TextAsset)Resources.Load("ExternalData/RewardTable")).text.Split('\n').Take(2))));
            log = game.Do("tap Norm", "wait 1.5", "tap RewardTab", "wait 0.5", "tap NextPage", "wait 0.5");
            // NextPage with a single box must not throw, and the first box stays shown.
            Assert.DoesNotContain("Exception", log);
            Assert.Contains("RewardBox_00", game.Show());
        }
    }
}
