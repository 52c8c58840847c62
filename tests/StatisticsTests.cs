/*
 * Checks that values counted or set through the StatisticsCounter singleton come back after a save
 * and a reload, first under a comma-decimal culture and then with one of the two save files
 * damaged.
 */
using System.Globalization;
using System.IO;
using Mine.Save;
using Xunit;

public class StatisticsTests
{
    [Fact]
    public void CountedValuesComeBackFromTheSavedFile()
    {
        string folder = Rig.Start();
        // A culture with a decimal comma still stores a '.', which the ',' separated file keeps.
        CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // InvariantCulture is read-only, so it is cloned before its decimal separator is changed.
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        StatisticsCounter.instance.AddValue("KillCount", 3);
        StatisticsCounter.instance.AddValue("PlayTime", 12.5f);
        StatisticsCounter.instance.SetValue("0Difficulty", "MANIAC");
        Rig.Wait(StatisticsCounter.instance.SaveInGame());

        Rig.FreshSingletons();
        Assert.Equal(LoadStatus.Success, Rig.Wait(StatisticsCounter.instance.Load()));
        Assert.Equal("3", StatisticsCounter.instance.GetValue("KillCount"));
        Assert.Equal("12.5", StatisticsCounter.instance.GetValue("PlayTime"));
        Assert.Equal("MANIAC", StatisticsCounter.instance.GetValue("0Difficulty"));
        // The starting culture is put back so the rest of the test runs with the usual separator.
        CultureInfo.CurrentCulture = culture;

        // A damaged statsA with the same write time as a good statsB falls back to statsB.
        Rig.Wait(StatisticsCounter.instance.SaveOnQuit());
        string statsA = Path.Combine(folder, "Save", "statsA.stt"), statsB = Path.Combine(folder, "Save", "statsB.stt");
        File.WriteAllText(statsA, "damaged");
        // Copying statsB's write time makes both files equally new, so statsA cannot be picked
        // just for being newer.
        File.SetLastWriteTime(statsA, File.GetLastWriteTime(statsB));
        Rig.FreshSingletons();
        Assert.Equal(LoadStatus.Success, Rig.Wait(StatisticsCounter.instance.Load()));
        // The KillCount of 3 counted before both saves must survive the fallback.
        Assert.Equal("3", StatisticsCounter.instance.GetValue("KillCount"));
    }
}
