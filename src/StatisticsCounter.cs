/*
 * Keeps play statistics as strings keyed by name and persists them to two encrypted files in a
 * Save folder under streaming assets: statsA while playing and statsB on quit. Values are written
 * as invariant-culture text and parsed back when added to. Temp counters collect the current
 * session until FlipTempStats folds them into the totals. Load reads the newer file and falls back
 * to the other when the first fails.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;


public class StatisticsCounter
{
    public static StatisticsCounter instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new StatisticsCounter();
            }
            return _instance;
        }
    }

    private static StatisticsCounter _instance;

    private string folderPath;
    private string inGamePath;
    private string onQuitPath;

    /// <summary>
    /// Init seeds the default keys; LoadFile overwrites them and also adds any extra keys a file
    /// holds.
    /// </summary>
    private Dictionary<string, string> stats;

    private StatisticsCounter()
    {
        folderPath = Application.streamingAssetsPath + "/Save";
        inGamePath = folderPath + "/statsA.stt";
        onQuitPath = folderPath + "/statsB.stt";
        Init();
    }

    private void Init()
    {
        // These defaults are also what Delete, and Load when both files fail, return to, since
        // both call Init.
        stats = new()
        {
            { "TempPlayTime", "0" },
            { "TempAlertCount", "0" },
            { "TempContinueCount", "0" },
            { "TempKillCount", "0" },

            { "PlayTime", "0" },
            { "AlertCount", "0" },
            { "ContinueCount", "0" },
            { "DownedCount", "0" },
            { "MissCount", "0" },
            { "KillCount", "0" },
            { "DestroyCount", "0" },

            { "0Difficulty", "-" },
            { "0ClearTime", "5999.999" },
            { "0AlertCount", "999" },
            { "0ContinueCount", "999" },
            { "0Special", "-" },
            { "0NokillNoalertMANIAC", "false" },
            { "0NokillNoalertCASUAL", "false" },
            { "0TotalTime", "5999.999" },

            { "1Difficulty", "-" },
            { "1ClearTime", "5999.999" },
            { "1AlertCount", "999" },
            { "1ContinueCount", "999" },
            { "1Special", "-" },
            { "1NokillNoalertMANIAC", "false" },
            { "1NokillNoalertCASUAL", "false" },
            { "1TotalTime", "5999.999" },

            { "2Difficulty", "-" },
            { "2ClearTime", "5999.999" },
            { "2AlertCount", "999" },
            { "2ContinueCount", "999" },
            { "2Special", "-" },
            { "2NokillNoalertMANIAC", "false" },
            { "2NokillNoalertCASUAL", "false" },
            { "2TotalTime", "5999.999" },

            { "3Difficulty", "-" },
            { "3ClearTime", "5999.999" },
            { "3AlertCount", "999" },
            { "3ContinueCount", "999" },
            { "3Special", "-" },
            { "3NokillNoalertMANIAC", "false" },
            { "3NokillNoalertCASUAL", "false" },
            { "3TotalTime", "5999.999" },

            { "4Difficulty", "-" },
            { "4ClearTime", "5999.999" },
            { "4AlertCount", "999" },
            { "4ContinueCount", "999" },
            { "4Special", "-" },
            { "4NokillNoalertMANIAC", "false" },
            { "4NokillNoalertCASUAL", "false" },
            { "4TotalTime", "5999.999" },

            { "GalleryUnlocked", "false" }
        };
    }

    /// <summary>
    /// Throws KeyNotFoundException for a key neither seeded nor loaded.
    /// </summary>
    public string GetValue(string key)
    {
        return stats[key];
    }
    public void SetValue<T>(string key, T value)
    {
        // Stored as invariant-culture text, e.g. SetValue("TempPlayTime", 0) stores "0".
        stats[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
    }
    public void AddValue(string key, int value)
    {
        try
        {
            // checked turns overflow into an exception that clamps the total: 2147483600 + 100
            // stores 2147483647.
            stats[key] = checked(Int32.Parse(stats[key]) + value).ToString();
        }
        catch (OverflowException)
        {
            stats[key] = Int32.MaxValue.ToString();
        }
    }
    /// <summary>
    /// Clamped at 360000, so the sum of 359990 and 20 stores 360000. Stored with a '.' decimal
    /// point whatever the culture, as the ',' separated save format needs.
    /// </summary>
    public void AddValue(string key, float value)
    {
        // Parsed with the invariant culture so the stored '.' reads right in any locale.
        var sum = Single.Parse(stats[key], CultureInfo.InvariantCulture) + value;
        stats[key] = sum > 360000f ? 360000f.ToString(CultureInfo.InvariantCulture) : sum.ToString(CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Adds the session counters to the lifetime totals and zeroes them; play time goes through the
    /// capped float overload, the three counts through the int one.
    /// </summary>
    public void FlipTempStats()
    {
        AddValue("PlayTime", Single.Parse(GetValue("TempPlayTime"), CultureInfo.InvariantCulture));
        AddValue("AlertCount", Int32.Parse(GetValue("TempAlertCount")));
        AddValue("ContinueCount", Int32.Parse(GetValue("TempContinueCount")));
        AddValue("KillCount", Int32.Parse(GetValue("TempKillCount")));

        SetValue("TempPlayTime", 0);
        SetValue("TempAlertCount", 0);
        SetValue("TempContinueCount", 0);
        SetValue("TempKillCount", 0);
    }

    /// <summary>
    /// Creates the folder if needed; with neither file it returns FileNotExists and keeps the
    /// defaults.
    /// </summary>
    public async UniTask<Mine.Save.LoadStatus> Load()
    {
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
        if (!File.Exists(inGamePath) && !File.Exists(onQuitPath))
        {
            return Mine.Save.LoadStatus.FileNotExists;
        }
        
        bool isSucceed = true;

        StreamReader reader;
        StreamReader backupReader = null;
        


        // Both present: the newer file is primary and the other the backup; equal write times make
        // statsA primary.
        if (File.Exists(inGamePath) && File.Exists(onQuitPath))
        {
            reader = new StreamReader(
                File.GetLastWriteTime(inGamePath) < File.GetLastWriteTime(onQuitPath) ? 
                onQuitPath : inGamePath);
            backupReader = new StreamReader(
                File.GetLastWriteTime(inGamePath) >= File.GetLastWriteTime(onQuitPath) ? 
                onQuitPath : inGamePath);
        }
        else
        {
            reader = new StreamReader(File.Exists(inGamePath) ? inGamePath : onQuitPath);
        }


        
        try
        {
            // LoadFile may store some keys before throwing; the backup is then read over them.
            LoadFile(await reader.ReadToEndAsync());
        }
        catch (Exception e)
        {
            Debug.Log("Maindata Load Error!");
            Debug.Log(e);
            try
            {
                // Without a backup, the result is FileReadFailed with defaults plus any keys read
                // before the error.
                if (backupReader != null) LoadFile(await backupReader.ReadToEndAsync());
                else isSucceed = false;
            }
            catch (Exception e2)
            {
                Debug.Log("Secondarydata Load Error!");
                Debug.Log(e2);
                // Both files failing resets every stat to its default.
                Init();
                isSucceed = false;
            }
        }
        finally
        {
            reader.Close();
            backupReader?.Close();
        }
        return isSucceed ? Mine.Save.LoadStatus.Success : Mine.Save.LoadStatus.FileReadFailed;
    }
    /// <summary>
    /// Expects the text Save writes: "Version:&lt;v&gt;" then ",key:value" pairs, e.g.
    /// "Version:&lt;v&gt;,PlayTime:12.5,KillCount:3" sets PlayTime to "12.5" and KillCount to "3".
    /// </summary>
    private void LoadFile(string cipher)
    {
        string decrypt = Mine.Encryption.Encryption.Decrypt(cipher);
        // Text without a comma makes IndexOf return -1 and Substring throw, which Load counts as a
        // failed file.
        string verData = decrypt.Substring(0, decrypt.IndexOf(','));
        var versionData = verData.Split(':', StringSplitOptions.None);
        decrypt = decrypt.Substring(verData.Length + 1);
        var stringArray = decrypt.Split(',', StringSplitOptions.None);
        foreach (var str in stringArray)
        {
            var pair = str.Split(':', StringSplitOptions.None);
            // An entry lacking ':' throws at pair[1]; keys missing from Init are added, not
            // rejected.
            stats[pair[0]] = pair[1];
        }

        CompareVersion(versionData[1]);
    }

    private void CompareVersion(string version)
    {

    }

    /// <summary>
    /// Builds the plain text in memory, mirroring LoadFile's format with one pair per stat in
    /// dictionary order, then encrypts it and overwrites the target file.
    /// </summary>
    private async UniTask Save(string path)
    {
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        using (MemoryStream mStream = new())
        {
            using (var writer = new StreamWriter(mStream))
            {
                await writer.WriteAsync("Version:" + Application.version);
                foreach (var stat in stats)
                {
                    await writer.WriteAsync("," + stat.Key + ":" + stat.Value);
                }
            }

            using (var writer = new StreamWriter(path))
                await writer.WriteAsync(Mine.Encryption.Encryption.Encrypt(Encoding.UTF8.GetString(mStream.ToArray())));
        }
    }
    /// <summary>
    /// Resets the in-memory stats before removing both files, so the counter stays usable without
    /// reloading.
    /// </summary>
    public void Delete()
    {
        Init();
        if (File.Exists(inGamePath))
            File.Delete(inGamePath);
        if (File.Exists(onQuitPath))
            File.Delete(onQuitPath);
    }

    public async UniTask SaveInGame()
    {
        await Save(inGamePath);
    }
    public async UniTask SaveOnQuit()
    {
        // Merges temp stats first, so statsB holds zeroed session counters while the last statsA
        // may still hold them unmerged.
        FlipTempStats();
        await Save(onQuitPath);
    }
}
