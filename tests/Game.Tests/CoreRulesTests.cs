// Rules of the classes the first commit called but did not hold: Timer, NormTable, RewardTable.
using Norm;
using SaveSystem;
using Vallara;
using Xunit;

namespace Hamugora.Tests
{
    public class CoreRulesTests
    {
        const string NORMS = "KillHamster_00,つぶせ,1匹つぶす,10,1\nKillHamster_01,もっとつぶせ,3匹つぶす,20,3\nTutorial_00,種まき,種を植える,5,1\n";
        const string REWARDS = "0,10,Atlas/Reward/RewardAtlas00,reward_00,Atlas/Reward/RewardThumbAtlas,thumb_00\n1,30,Atlas/Reward/RewardAtlas00,reward_01,Atlas/Reward/RewardThumbAtlas,thumb_01\n";

        public CoreRulesTests()
        {
            Fresh.Statics();
        }

        [Fact]
        public void Timer_is_over_after_its_time_and_calls_back_once()
        {
            var timer = new Timer(0.5f);
            int calls = 0;
            timer.OnOver += () => ++calls;
            UnityEngine.Application.targetFrameRate = 10;
            for (int frame = 0; frame < 4; ++frame)
            {
                UnityEngine.Host.Step();
                timer.Update();
            }
            Assert.False(timer.IsOver());
            Assert.Equal(0.8f, timer.TimePercent, 3);
            for (int frame = 0; frame < 3; ++frame)
            {
                UnityEngine.Host.Step();
                timer.Update();
            }
            Assert.True(timer.IsOver());
            Assert.Equal(1f, timer.TimePercent);
            Assert.Equal(1, calls);
            // a stopped timer is never over, as the spawners rely on
            timer.Active = false;
            Assert.False(timer.IsOver());
            timer.Active = true;
            timer.Reset();
            Assert.False(timer.IsOver());
        }

        [Fact]
        public void Norm_completes_once_its_counter_reaches_the_target_and_the_next_one_shows()
        {
            NormTable.Instance.LoadAssetFile(Fresh.Text(NORMS));
            NormTable.Instance.UpdateNormList();
            var shown = NormTable.Instance.GetShowNormList(ENormCategory.KillHamster);
            Assert.Equal(new[] { "つぶせ" }, shown.ConvertAll(n => n.Title));
            Assert.True(NormTable.Instance.IsNewNorm(shown[0]));

            NormTable.Instance.UpdateNorm_KillHamster();
            Assert.Empty(NormTable.Instance.GetCompletedNormList(ENormCategory.KillHamster));

            SaveVariable.Instance.PlayerKilledHamsterCount = 1;
            NormTable.Instance.UpdateNorm_KillHamster();
            Assert.Equal(new[] { "つぶせ" }, NormTable.Instance.GetCompletedNormList(ENormCategory.KillHamster).ConvertAll(n => n.Title));
            // the next one shows at once, new
            shown = NormTable.Instance.GetShowNormList(ENormCategory.KillHamster);
            Assert.Equal(new[] { "もっとつぶせ" }, shown.ConvertAll(n => n.Title));
            Assert.True(NormTable.Instance.IsNewNorm(shown[0]));
        }

        [Fact]
        public void Reward_unlocks_by_its_index()
        {
            RewardTable.Instance.LoadAssetFile(Fresh.Text(REWARDS));
            Assert.Equal(2, RewardTable.Instance.GetRewardListSize());
            Assert.False(RewardTable.Instance.IsUnlockedReward(1));
            RewardTable.Instance.UnlockReward(1);
            Assert.True(RewardTable.Instance.IsUnlockedReward(1));
            Assert.False(RewardTable.Instance.IsUnlockedReward(0));
            Assert.Equal(30, RewardTable.Instance.GetInformation(1).Score);
        }
    }
}
