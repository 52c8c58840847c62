/// <summary>
/// Lazily created singleton playing cues through one shared CriAtomExPlayer: each Play loads the
/// named cue from the named cue sheet and starts it.
/// </summary>
public class SoundManager
{
    public static SoundManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SoundManager();
            }
            return _instance;
        }
    }
    private static SoundManager _instance;

    private CriAtomExPlayer player;

    private SoundManager()
    {
        player = new();
    }

    public void Play(string cueSheetName, string cueName)
    {
        player.SetCue(CriAtom.GetAcb(cueSheetName), cueName);
        player.Start();
    }
}
