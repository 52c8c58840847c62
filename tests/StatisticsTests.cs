using Mine.Save;
using Xunit;

public class StatisticsTests
{
    [Fact]
    public void CountedValuesComeBackFromTheSavedFile()
    {
        Rig.Start();
        StatisticsCounter.instance.AddValue("KillCount", 3);
        StatisticsCounter.instance.AddValue("PlayTime", 12.5f);
        StatisticsCounter.instance.SetValue("0Difficulty", "MANIAC");
        Rig.Wait(StatisticsCounter.instance.SaveInGame());

        Rig.FreshSingletons();
        Assert.Equal(LoadStatus.Success, Rig.Wait(StatisticsCounter.instance.Load()));
        Assert.Equal("3", StatisticsCounter.instance.GetValue("KillCount"));
        Assert.Equal("12.5", StatisticsCounter.instance.GetValue("PlayTime"));
        Assert.Equal("MANIAC", StatisticsCounter.instance.GetValue("0Difficulty"));
    }
}
