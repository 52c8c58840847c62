using UnityEngine;

public class JailDoor : Door
{
    protected override bool CanOpen()
    {
        PlayerStatus GM = GameObject.FindWithTag("GameMaster").GetComponent<PlayerStatus>();

        // UseKey both checks for a key and spends it.
        return GM.UseKey();
    }
}
