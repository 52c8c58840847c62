/*
 * Holds a room's base acid density, which AreaManager reads on entry, and relays scene loads
 * through its own onSceneLoaded delegate.
 */
using UnityEngine;
using System;

public class Room : MonoBehaviour
{
    public float acidDensity = 0;

    public Action onSceneLoaded;
    public Action onRoomExit;
    public Action<Transform> onAlert;
    void OnSceneLoaded()
    {
        onSceneLoaded?.Invoke();
    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= OnSceneLoaded;
    }
}
