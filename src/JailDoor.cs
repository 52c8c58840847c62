/*
 * A door that opens only when PlayerStatus.UseKey returns true.
 */
using UnityEngine;

public class JailDoor : Door
{
    protected override bool CanOpen()
    {
        PlayerStatus playerStatus = GameObject.FindWithTag("GameMaster").GetComponent<PlayerStatus>();

        return playerStatus.UseKey();
    }
}
