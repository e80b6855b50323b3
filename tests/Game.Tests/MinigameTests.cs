// [G] Minigames: incursion map, setup with bets and levels, UFO, Space, abort, results and sharing.
using System;
using System.Linq;
using Gameplay.Minigame.Space;
using Gameplay.Minigame.UFO;
using GameSystem.Minigame;
using SaveSystem;
using UnityEngine;
using Xunit;

namespace Hamugora.Tests
{
    public class MinigameTests
    {
        /// <summary>
        /// Shared singleton that the game also reads, so the type, bet and level set on it here
        /// decide what the result window pays and records later.
        /// </summary>
        static MinigameStorage Storage => MinigameStorage.Instance;

        /// <summary>
        /// Starts from a post-tutorial save holding the given hamsters, opens the incursion map and
        /// taps the named minigame, ending on its setup screen. The default of 50,000 leaves room
        /// for the bets staked below.
        /// </summary>
        static GameRun ToSetting(string i_game, ulong i_hamsters = 50000)
        {
            var game = GameRun.AfterTutorial(i_hamsters);
            game.ToField();
            game.Do("tap Invade", "wait 2", "tap " + i_game, "wait 2");
            return game;
        }

        /// <summary>Steps frames until the condition holds, at most the time given.</summary>
        static void Until(Func<bool> i_done, float i_seconds)
        {
            // Checks the condition before each frame, so a zero budget still checks once. The
            // assert after the loop turns a timeout into a failure instead of a silent return.
            for (float t = 0; t < i_seconds && !i_done(); t += Host.FrameTime)
            {
                Host.Step();
            }
            Assert.True(i_done());
        }

        [Fact]
        public void The_incursion_map_shows_the_progress_and_chooses_the_minigame()
        {
            var game = GameRun.AfterTutorial(25000000);
            game.ToField();
            game.Do("tap Invade", "wait 2");
            Assert.Equal("25%", game.Find<UILabel>("Progress/Value").text);
            game.Do("tap Space", "wait 2");
            Assert.Equal(EMinigameType.Space, Storage.CurrentMinigameType);
            Assert.Contains("<title_space>", game.Show());
            // The first Return leaves the setup for the map and the second leaves the map for the
            // field.
            game.Do("tap Return", "wait 2", "tap Return", "wait 2");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void A_bet_and_a_level_dragged_into_the_middle_are_chosen_and_a_bet_over_the_hamsters_owned_is_refused()
        {
            // 500 hamsters is below even the first bet, so Start only brings up the warning text.
            var game = ToSetting("UFO", 500);
            game.Do("tap Start", "wait 1");
            Assert.Contains("ハムスターの数が\\n足りません。", game.Show());

            game = ToSetting("UFO", 50000);
            // the bet strip one item (180) to the left, twice: 100,000 is refused, back to the 10,000 bet
            game.Do("touch 400 428", "move 220 428", "release", "wait 0.5");
            Assert.Equal("30", game.Find<UILabel>("Increase/Value").text);
            game.Do("touch 400 428", "move 220 428", "release", "wait 0.5");
            // A second identical drag gives the same increase, so the refused bet does not move
            // the strip further on.
            Assert.Equal("30", game.Find<UILabel>("Increase/Value").text);
            // the ones of the level two digits (40 each) down, left a little short: it centres on 3
            game.Do("touch 360 738", "move 360 670", "release", "wait 0.5");
            // Only the level changed since the last check, and the increase went from 30 to 50.
            Assert.Equal("50", game.Find<UILabel>("Increase/Value").text);
            string log = game.Do("tap Start", "wait 0.5");
            Assert.Contains("Flurry: StartMinigame ID=0 Level=3", log);
            Assert.Contains("\"50,000 ひき\"", game.Show());
            game.Do("wait 3");
            // 50,000 owned minus the 10,000 bet leaves 40,000, and the bet and a first UFO play
            // are written to the save.
            Assert.Equal(40000UL, SaveVariable.Instance.HamsterCount);
            Assert.Equal(10000UL, SaveVariable.Instance.MinigameBetCount);
            Assert.Equal(1, SaveVariable.Instance.MinigamePlayCountList[EMinigameType.UFO]);
            Assert.Contains("UFOMinigame(Clone)", game.Show());
        }

        [Fact]
        public void A_hamster_thrown_into_the_ufo_of_its_kind_scores_and_a_wrong_one_costs_a_point()
        {
            var game = ToSetting("UFO");
            game.Do("tap Start", "wait 6");
            var targets = Host.FindAll<TargetUFOWidget>();
            TargetUFOWidget left = targets.First(t => t.TargetPosition == ETargetPos.Left);
            TargetUFOWidget right = targets.First(t => t.TargetPosition == ETargetPos.Right);
            CarryObject carried = null;
            // Looks for an object still on its start waypoint inside the x window from -300 to
            // -150, where a touch can reach it. As a side effect it stores the match in carried,
            // so the caller can read its position once Until returns.
            Func<Func<CarryObject, bool>, bool> onBelt = match =>
            {
                carried = Host.FindAll<CarryObject>().FirstOrDefault(c => c.CurrentWaypoint != null && c.CurrentWaypoint.WayType == UFOWaypoint.EWayType.Start
                                                                       && c.transform.localPosition.x > -300 && c.transform.localPosition.x < -150 && match(c));
                return carried != null;
            };
            // one of the kind of the left UFO, flicked left
            Until(() => onBelt(c => c.HamsterID == left.HamsterID), 40);
            Vector3 p = carried.transform.localPosition;
            // A local position maps to the screen by adding 320 and 568, so an object at (-200, 0)
            // is touched at 120,568 and dragged 100 to the left. The 4 second wait lets it land
            // before the count is read.
            game.Do(string.Format("touch {0} {1}", 320 + p.x, 568 + p.y), string.Format("move {0} {1}", 220 + p.x, 568 + p.y), "release", "wait 4");
            Assert.Equal(1, left.CurrentCount);

            // one of another kind, flicked left too
            Until(() => onBelt(c => c.HamsterID >= 0 && c.HamsterID != left.HamsterID), 40);
            p = carried.transform.localPosition;
            game.Do(string.Format("touch {0} {1}", 320 + p.x, 568 + p.y), string.Format("move {0} {1}", 220 + p.x, 568 + p.y), "release", "wait 4");
            // The wrong kind takes the left count from 1 back to 0, and the right UFO, never
            // thrown at, stays at 0.
            Assert.Equal(0, left.CurrentCount);
            Assert.Equal(0, right.CurrentCount);
        }

        [Fact]
        public void The_ufo_game_ends_on_its_timer_with_the_result_which_returns_to_the_setup()
        {
            var game = ToSetting("UFO");
            // 6 seconds of intro and then 40 more with no throws run the timer out, so the result
            // is a failure.
            game.Do("tap Start", "wait 6", "wait 32", "wait 8");
            string screen = game.Show();
            Assert.Contains("MinigameResultWindow(Clone)", screen);
            Assert.Contains("Mark  <mark_failure>", screen);
            string log = game.Do("tap Twitter");
            Assert.Contains("Tweet: 「UFOにハムを乗せろ！」を", log);
            Assert.Contains("#ハムゴラ", log);
            game.Do("tap Return", "wait 2");
            Assert.Contains("SettingMinigame(Clone)", game.Show());
            // No bet was dragged on the setup, and 49,000 of the 50,000 remain after the failure,
            // so 1,000 was staked and lost.
            Assert.Equal(49000UL, SaveVariable.Instance.HamsterCount);
        }

        [Fact]
        public void Aborting_asks_first_no_resumes_and_yes_ends_the_game()
        {
            var game = ToSetting("UFO");
            game.Do("tap Start", "wait 6", "tap Abort", "wait 1");
            Assert.Contains("MinigameAbortWindow(Clone)", game.Show());
            var scene = Host.FindAll<UFOMinigameManager>().Single();
            // Opening the abort question pauses the running UFO scene, and No clears the pause.
            Assert.True(scene.Pause);
            game.Do("tap No", "wait 1");
            Assert.False(scene.Pause);
            // The back key brings up the same question, and Yes leaves the game for the setup
            // screen.
            game.Do("back", "wait 1", "tap Yes", "wait 2");
            Assert.Contains("SettingMinigame(Clone)", game.Show());
        }

        [Fact]
        public void In_space_the_stick_steers_items_and_enemies_act_on_contact_and_the_bomb_clears_them()
        {
            var game = ToSetting("Space");
            game.Do("tap Start", "wait 7");
            var manager = Host.FindAll<SpaceMinigameManager>().Single();
            var player = Host.FindAll<SpacePlayer>().Single();
            Vector3 start = player.Position;
            // A stick pushed 200 upward and held for a second moves the player more than 100 units
            // up.
            game.Do("touch 320 300", "move 320 500", "wait 1", "release");
            Assert.True(player.Position.y > start.y + 100);

            // a hamster that drifts into the UFO's pull is drawn in and taken
            SpaceScoreItem item = Host.FindAll<SpaceScoreItem>().First();
            // Placed 120 to the player's right, inside the pull, the item is drawn in without any
            // input.
            item.Position = player.Position + new Vector3(120, 0, 0);
            Assert.Contains("Sound: play Space_GetHamster", game.Do("wait 4"));
            Assert.True(manager.Score >= 1);
            float fuel = manager.Fuel;
            SpaceEnemy enemy = Host.FindAll<SpaceEnemy>().First();
            enemy.Position = player.Position + new Vector3(0, 100, 0);
            Assert.Contains("Sound: play Space_HitEnemy", game.Do("wait 3"));
            // Contact with the enemy costs more than 0.15 fuel.
            Assert.True(manager.Fuel < fuel - 0.15f);

            // Fuel is refilled so the 12 second wait cannot end the game before the bomb button is
            // checked.
            manager.Fuel = 1f;
            game.Do("wait 12");
            Assert.True(game.Find<UIButton>("Bomb").isEnabled);
            Assert.Contains("Sound: play Meteor", game.Do("tap Bomb", "wait 6"));
            Assert.Empty(Host.FindAll<SpaceEnemy>());
        }

        [Fact]
        public void Space_ends_when_the_fuel_runs_out()
        {
            var game = ToSetting("Space");
            game.Do("tap Start", "wait 7", "wait 20");
            // 20 seconds with no input empty the fuel. The crash sound is looked for in the whole
            // run's log, not only in the last command's output.
            Assert.Contains("Sound: play Space_Crash", game.Log);
            Assert.Contains("MinigameResultWindow(Clone)", game.Show());
        }

        [Fact]
        public void A_cleared_ufo_pays_back_the_bet_and_the_increase_and_space_winnings_are_capped()
        {
            var game = GameRun.AfterTutorial(20000000);
            game.ToField();
            GameObject main = Gameplay.UIFieldManager.GetMainUI().gameObject;
            Storage.CurrentMinigameType = EMinigameType.UFO;
            Storage.CurrentBetID = 1;
            Storage.CurrentLevel = 1;
            // Opens the UFO result straight from the field, using the bet and level set on Storage
            // above.
            Gameplay.Window.MinigameResultWindow.CreateResult(main, 20, 12, () => { });
            game.Do("wait 8");
            // A clear returns the 10,000 staked for bet 1 plus that level's increase.
            Assert.Equal(20000000UL + 10000 + (ulong)Storage.GetIncreaseCount(1, 1, EMinigameType.UFO), SaveVariable.Instance.HamsterCount);
            Assert.True(Storage.IsClearMinigame(EMinigameType.UFO, 1));
            // Only the level played is marked cleared.
            Assert.False(Storage.IsClearMinigame(EMinigameType.UFO, 2));

            ulong before = SaveVariable.Instance.HamsterCount;
            Storage.CurrentMinigameType = EMinigameType.Space;
            Storage.CurrentBetID = 4;
            Gameplay.Window.MinigameResultWindow.CreateResult(main, 5000, () => { });
            game.Do("wait 8");
            // A space score of 5000 on bet 4 adds exactly 1,000,000,000, the capped amount.
            Assert.Equal(before + 1000000000UL, SaveVariable.Instance.HamsterCount);
        }

        [Fact]
        public void Every_ufo_level_asks_for_at_most_eight_tenths_of_the_hamsters_it_sends_of_its_ufos_kinds()
        {
            // Statics are reset so the table loads into a fresh storage.
            Fresh.Statics();
            Storage.LoadAssetFile(Resources.Load("ExternalData/UFOMinigameTable") as TextAsset, EMinigameType.UFO);
            Storage.CurrentMinigameType = EMinigameType.UFO;
            // The number of target UFOs is taken from the prefab itself, not from the table.
            int targets = ((GameObject)Resources.Load("Minigame/UFO/UFOMinigame")).GetComponentsInChildren<TargetUFOWidget>().Length;
            for (int level = 1; level <= MinigameStorage.DEFAULT_DATASIZE; ++level)
            {
                Storage.CurrentLevel = level;
                var data = Storage.GetCurrentMinigameData<UFOMinigameLevelData>();
                // one object each spawn time on average; a seed, or a hamster of a kind no UFO takes, cannot score
                float hamsters = data.GameTime / ((data.SetTimeMin + data.SetTimeMax) / 2f) * (1f - data.SeedOdds)
                    * (data.HamTypeCount > targets ? targets / (targets + 1f) : 1f);
                Assert.True(data.GoalScore <= 0.8f * hamsters, "level " + level + ": goal " + data.GoalScore + " of " + hamsters);
            }
        }

        [Fact]
        public void The_ufo_increase_grows_with_the_bet_by_plus_or_by_power()
        {
            Fresh.Statics();
            var plus = new UFOMinigameLevelData();
            // With "+ 1" the increase is 20 for bet 0 and grows by 20 for each bet: 20, 40, 60.
            plus.Format(2, "10,5,+ 1,12,30,1,2,100,200,3,1,1,0.1,1.0,".Split(','));
            Assert.Equal(new[] { 20, 40, 60 }, new[] { 0, 1, 2 }.Select(plus.GetIncreaseCount));
            var power = new UFOMinigameLevelData();
            power.Format(2, "10,5,* 3,12,30,1,2,100,200,3,1,1,0.1,1.0,".Split(','));
            // With "* 3" it is multiplied by 3 for each bet: 20, 60, 180.
            Assert.Equal(new[] { 20, 60, 180 }, new[] { 0, 1, 2 }.Select(power.GetIncreaseCount));

            // a device that writes decimals with a comma reads the table the same
            Fresh.CommaDecimals(() => plus.Format(2, "10,5,+ 1,12,30,1,2,100,200,3,1,1,0.1,1.0,".Split(',')));
            // 0.1 is still read while comma decimals are in force, so the parse does not follow
            // the device's number format.
            Assert.Equal(0.1f, plus.SeedOdds);
        }
    }
}
