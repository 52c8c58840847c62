/*
 * On wake, StatisticsCounter's temporary stats are flipped and then saved. Quit plays a sound,
 * stops the cancel-wait coroutine, locks the menu and quits.
 */
using UnityEngine;

public class MainMenuCanvas : BaseCanvas
{
    protected override void Awake()
    {
        base.Awake();
        StatisticsCounter.instance.FlipTempStats();
        StatisticsCounter.instance.SaveInGame();
    }

    public void Quit()
    {
        SoundManager.instance.Play("System", "Enter");
        StopCoroutine(waitCancel);
        menu.SetEnable(false);
        AddressableSceneManager.instance.QuitGame();
    }
}
