// [H] From a fresh install: the tutorial chain, saving and loading across launches, the back key.
using System;
using System.IO;
using System.Linq;
using GameSystem.Minigame;
using Mandragora;
using Norm;
using SaveSystem;
using Sound;
using Tutorial;
using UnityEngine;
using Vallara;
using Xunit;

namespace Hamugora.Tests
{
    /// <summary>
    /// Every test starts from a new GameRun, which resets all statics and seeds the random
    /// generator the same way. A run in the middle of the tutorial therefore reaches the same state
    /// each time.
    /// </summary>
    public class TutorialTests
    {
        /// <summary>
        /// This property is expression-bodied, so it reads the singleton at each use and reaches
        /// the current launch's instance even after a Relaunch.
        /// </summary>
        static SaveVariable Save => SaveVariable.Instance;

        /// <summary>A new player, through the terms and the prologue to the tutorial field.</summary>
        static GameRun ToTutorialField()
        {
            // A GameRun with no pre-written prefs is a fresh install. The run agrees to the terms
            // and ends the prologue to reach the tutorial field.
            var game = new GameRun();
            game.Do("wait 3", "tap Start(Clone)", "wait 2", "tap Agree", "wait 2", "tap End", "wait 3");
            return game;
        }

        static void ToFarm(GameRun i_game)
        {
            // Two Touch taps page through the talk before the Farm button is used.
            i_game.Do("tap Touch", "wait 1", "tap Touch", "wait 2", "tap Farm", "wait 3");
        }

        static void FarmTutorial(GameRun i_game, params string[] i_beforeField)
        {
            // Pressing HiSpeed, moving onto Row(Clone)_00 and releasing plants the row. The talk
            // that follows makes it grow.
            i_game.Do("tap Touch", "wait 2", "press HiSpeed", "move Row(Clone)_00", "release", "wait 2", "tap Touch", "wait 1", "tap Touch", "wait 2");
            // w runs from 0 to 5, giving Point_H00W00 to Point_H00W05, the six points of row 0.
            for (int w = 0; w < 6; ++w)
            {
                i_game.Do("tap Point_H00W0" + w + "/Mandragora(Clone)", "wait 0.5");
            }
            i_game.Do("wait 3", "tap Touch", "wait 2");
            // With no extra commands, Do loops over nothing and returns an empty string, so the
            // run goes straight to Field.
            i_game.Do(i_beforeField);
            i_game.Do("tap Field", "wait 3");
        }

        [Fact]
        public void The_tutorial_field_sends_the_player_to_the_farm_and_nowhere_else()
        {
            var game = ToTutorialField();
            Assert.Contains("ようこそ", game.Show());
            game.Do("tap Touch", "wait 1", "tap Touch", "wait 2");
            Assert.Contains("HandIcon(Clone)", game.Show());
            // After opening Ana and pressing back, the tutorial field menu must still show.
            game.Do("tap Ana", "wait 2", "back", "wait 2");
            Assert.Contains("FieldTutorialMainMenu(Clone)", game.Show());
            game.Do("tap Farm", "wait 3");
            Assert.Contains("FarmTutorialMenu(Clone)", game.Show());
            // Entering the farm moves the step to GrowMandragora.
            Assert.Equal(ETutorialStep.GrowMandragora, Save.TutorialStep);
        }

        [Fact]
        public void The_farm_tutorial_grows_a_row_of_carrots_on_cue_and_their_harvest_leads_back()
        {
            var game = ToTutorialField();
            ToFarm(game);
            game.Do("tap Touch", "wait 2", "press HiSpeed", "move Row(Clone)_00", "release", "wait 30");
            // planted, but nothing grows until the staff says so
            Assert.All(Enumerable.Range(0, 6), w => Assert.Equal(0, GrowPointManager.Instance.GetGrowPointInformation(0, w).MandragoraID));
            game.Do("tap Touch", "wait 1", "tap Touch", "wait 2");
            // After the two talk taps, every point of row 0 holds mandragora 1.
            Assert.All(Enumerable.Range(0, 6), w => Assert.Equal(1, GrowPointManager.Instance.GetGrowPointInformation(0, w).MandragoraID));
            for (int w = 0; w < 6; ++w)
            {
                game.Do("tap Point_H00W0" + w + "/Mandragora(Clone)", "wait 0.5");
            }
            // The wait lets all six harvests be counted before the crop total is checked.
            game.Do("wait 3");
            Assert.Equal(6, Save.CropMandragoraList[1].Count);
            game.Do("tap Touch", "wait 2", "tap Field", "wait 3");
            // Going back to the Field moves the step on to HamSerch.
            Assert.Equal(ETutorialStep.HamSerch, Save.TutorialStep);
        }

        [Fact]
        public void The_tutorial_feast_adds_a_hundred_hamsters_with_six_carrots()
        {
            var game = ToTutorialField();
            ToFarm(game);
            FarmTutorial(game);
            // Host.FindAll counts the falling mandragoras by name, one for each harvested carrot.
            Assert.Equal(6, Host.FindAll<Transform>().Count(t => t.name == "FallMandragora(Clone)"));
            game.Do("wait 8");
            // After 8 seconds the feast is over, and the save holds exactly 100 hamsters.
            Assert.Equal(100UL, Save.HamsterCount);
            Assert.Contains("FieldTutorialMainMenu(Clone)", game.Show());
        }

        [Fact]
        public void The_tutorial_search_is_completed_by_shaking_and_ends_the_tutorial()
        {
            var game = ToTutorialField();
            ToFarm(game);
            FarmTutorial(game);
            // After the feast the run pages the talk, then opens Ana and then Tweet.
            game.Do("wait 8", "tap Touch", "wait 1", "tap Touch", "wait 2", "tap Ana", "wait 2", "tap Tweet", "wait 2");
            // The Tweet step must leave exactly this text in CharacterFontTable.
            Assert.Equal("ハムゴラ", GameSystem.CharacterFontTable.Instance.Text);
            game.Do("tap Touch", "wait 1", "tap Touch", "wait 2");
            // This sends fourteen shake commands, each followed by a 0.4 second wait.
            for (int i = 0; i < 14; ++i)
            {
                game.Do("shake 0.6", "wait 0.4");
            }
            game.Do("wait 5", "tap Touch", "wait 1", "tap Touch", "wait 4");
            Assert.Equal(ETutorialStep.Complete, Save.TutorialStep);
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
            // Once the tutorial is complete, kill-hamster norms appear in the shown norm list.
            Assert.NotEmpty(NormTable.Instance.GetShowNormList(ENormCategory.KillHamster));
        }

        [Fact]
        public void The_tutorial_menus_leave_live_only_the_buttons_the_tutorial_leads_on_with()
        {
            var game = ToTutorialField();
            ToFarm(game);
            // The picture book is opened before leaving the farm, and the step still stays
            // HamSerch.
            FarmTutorial(game, "tap PictureBook", "wait 2");
            Assert.Equal(ETutorialStep.HamSerch, Save.TutorialStep);
            game.Do("wait 8", "tap Touch", "wait 1", "tap Touch", "wait 2", "tap Ana", "wait 2");
            // Each button is tapped on the tutorial hole menu. After every tap the same menu must
            // still show, so none of them leads away.
            foreach (string button in new[] { "Menu", "Adage", "LuckyItem", "WebTab", "Return" })
            {
                game.Do("tap " + button, "wait 2");
                Assert.Contains("FieldTutorialSelectAnaMenu(Clone)", game.Show());
            }
        }

        [Fact]
        public void Nothing_is_saved_before_the_tutorial_is_complete()
        {
            var game = ToTutorialField();
            // In a finished save, pause and resume write the play time. Here they must write
            // nothing.
            game.Do("pause", "resume");
            game = game.Relaunch();
            // The check reads PlayerPrefs.txt in this run's data folder, so it tests what reached
            // disk rather than values held in memory.
            string prefs = File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"));
            Assert.DoesNotContain("TutorialStep", prefs);
            Assert.DoesNotContain("HamsterCount", prefs);
            // After the relaunch, the tutorial starts again from the prologue.
            Assert.Equal(ETutorialStep.Prologue, Save.TutorialStep);
        }

        [Fact]
        public void Everything_saved_comes_back_on_the_next_launch_and_a_pause_counts_the_play()
        {
            var game = GameRun.AfterTutorial(300);
            game.ToField();
            var planted = new DateTime(2026, 12, 10, 9, 0, 0);
            // 2^33 + 5 = 8589934597 does not fit in one 32-bit int, so the round trip checks that
            // the stored count keeps its high bits.
            Save.HamsterCount = (1UL << 33) + 5;
            Save.AddHamsterCount = 77;
            Save.BombHamsterCount = 88;
            Save.PlayerKilledHamsterCount = 9;
            Save.DeadSearchHamsterCount = 10;
            // Point (1, 2) is planted with a heavy seed at a fixed date. The edit then sets
            // mandragora 3 and seed level 2, matching the tuple checked after the relaunch.
            GrowPointManager.Instance.SetNewGrowPointInformation(1, 2, planted, ESeedType.Heavy);
            GrowPointManager.Instance.SetEditGrowPointInformation(1, 2, 3, 2);
            Save.CropMandragoraList[2].Count = 4;
            CropStorage.Instance.AddCropStorage(1);
            NormTable.Instance.CompleteNorm("KillHamster_00");
            RewardTable.Instance.UnlockReward(2);
            Save.HamSearchCountList[GameSystem.TextTable.ETextType.Adage] = 5;
            Save.AddSaveEventFlags(0, 2);
            SingletonMonoBehaviour<SoundManger>.Instance.BGMVolume = 0.5f;
            SingletonMonoBehaviour<SoundManger>.Instance.SEEnable = false;
            Save.ViralityActionCount = 3;
            Save.LastViralityDate = planted;
            Save.NoahRewardPoint = 0.25f;
            MinigameStorage.Instance.CurrentMinigameType = EMinigameType.UFO;
            MinigameStorage.Instance.CurrentLevel = 2;
            MinigameStorage.Instance.ApplyCurrentScore(14);
            Save.MinigameBetCount = 12345;
            Save.MinigamePlayCountList[EMinigameType.Space] = 2;
            // The install date and enter count are read before the pause so they can be compared
            // afterwards.
            DateTime installed = Save.InstallDate;
            ulong enters = Save.EnterCount;
            // Moving the enter date back 30 seconds makes the pause add about 30 seconds of play.
            // The upper bound of 40 leaves room for slow steps.
            GameSystem.GameVariable.GameEnterDate = DateTime.Now.AddSeconds(-30);
            game.Do("pause", "resume");
            Assert.InRange(Save.PlayTime, 30UL, 40UL);
            // One pause and resume adds one entry.
            Assert.Equal(enters + 1, Save.EnterCount);

            game = game.Relaunch();
            // The wait gives the new launch time to load the save before anything is read.
            game.Do("wait 3");
            Assert.Equal((1UL << 33) + 5, Save.HamsterCount);
            Assert.Equal(new[] { 77UL, 88UL }, new[] { Save.AddHamsterCount, Save.BombHamsterCount });
            Assert.Equal(new[] { 9, 10 }, new[] { Save.PlayerKilledHamsterCount, Save.DeadSearchHamsterCount });
            GrowPointInformation point = GrowPointManager.Instance.GetGrowPointInformation(1, 2);
            Assert.Equal((ESeedType.Heavy, 3, 2, planted), (point.SeedType, point.MandragoraID, point.SeedLevel, point.PlantedDate));
            Assert.Equal(4, Save.CropMandragoraList[2].Count);
            // The count was set directly without viewing the card, so the kind still reads as new
            // after loading.
            Assert.True(Save.CropMandragoraList[2].NewFlag);
            Assert.Equal(1, CropStorage.Instance.GetStorage().Find(c => c.MandragoraID == 1).CropCount);
            Assert.Contains(NormTable.Instance.GetCompletedNormList(ENormCategory.KillHamster), n => n.Title == "ぷちっ");
            Assert.True(RewardTable.Instance.IsUnlockedReward(2));
            Assert.Equal(5, Save.HamSearchCountList[GameSystem.TextTable.ETextType.Adage]);
            Assert.Equal(2, Save.SaveEventFlagsList[0]);
            Assert.Equal(0.5f, SingletonMonoBehaviour<SoundManger>.Instance.BGMVolume);
            Assert.False(SingletonMonoBehaviour<SoundManger>.Instance.SEEnable);
            // After the relaunch the play time and enter count are the same as after the pause.
            // The quit and the 3 seconds of the new launch add nothing by the time of this check.
            Assert.InRange(Save.PlayTime, 30UL, 40UL);
            Assert.Equal(enters + 1, Save.EnterCount);
            // The dates are compared through ToString, which prints to the second, so any finer
            // part of the stored time does not matter.
            Assert.Equal(installed.ToString(), Save.InstallDate.ToString());
            Assert.Equal((3UL, planted), (Save.ViralityActionCount, Save.LastViralityDate));
            Assert.Equal(0.25f, Save.NoahRewardPoint);
            // A score of 14 at UFO level 2 is kept at index 1. With the type and level restored,
            // CurrentHiScore reads it back.
            Assert.Equal(14, Save.MinigameHiScoreList[EMinigameType.UFO][1]);
            Assert.Equal(14, MinigameStorage.Instance.CurrentHiScore);
            Assert.Equal(12345UL, Save.MinigameBetCount);
            Assert.Equal(2, Save.MinigamePlayCountList[EMinigameType.Space]);
        }

        [Fact]
        public void The_back_key_steps_back_on_each_screen()
        {
            // One harvested first kind makes card 001 open its detail, while card 002 opens a
            // question window.
            var game = GameRun.AfterTutorial(50000, () => PlayerPrefs.SetInt("CropCount_1", 1));
            game.ToField();
            // Back on the farm returns to the Field.
            game.Do("tap Farm", "wait 2", "back", "wait 2");
            Assert.Contains("FieldMainMenu(Clone)", game.Show());
            // Back on the options screen closes it and returns to the Help menu.
            game.Do("tap Help", "wait 2", "tap Option", "wait 1", "back", "wait 1");
            Assert.Contains("HelpMainMenu(Clone)", game.Show());
            game.Do("tap Return", "wait 2", "tap Farm", "wait 2", "tap PictureBook", "wait 2", "tap 001_Card", "wait 1", "back", "wait 1");
            Assert.Contains("PictureBookCatalogMenu(Clone)", game.Show());
            game.Do("tap 002_Card", "wait 1");
            Assert.Contains("QuestionWindow(Clone)", game.Show());
            game.Do("back", "wait 1");
            // The first back closes only the question window, and the catalog stays open.
            Assert.DoesNotContain("QuestionWindow(Clone)", game.Show());
            // The next back leaves the catalog for the farm menu.
            game.Do("back", "wait 2");
            Assert.Contains("FarmMainMenu(Clone)", game.Show());
            // Seven seconds into the UFO minigame, back opens the abort window instead of leaving
            // at once.
            game.Do("tap Field", "wait 2", "tap Invade", "wait 2", "tap UFO", "wait 2", "tap Start", "wait 7", "back", "wait 1");
            Assert.Contains("MinigameAbortWindow(Clone)", game.Show());
            // Yes aborts the minigame, and three more backs step out to the title's Start button.
            game.Do("tap Yes", "wait 2", "back", "wait 2", "back", "wait 2", "back", "wait 2");
            Assert.Contains("Start(Clone)", game.Show());
        }
    }
}
