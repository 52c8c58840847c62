/*
 * Shared event hub: components holding the same asset subscribe to and invoke its delegates.
 * NonSerialized keeps subscriptions in memory only, out of the saved asset.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "ScriptableObjects/GameEvent")]
public class GameEventAsset : ScriptableObject
{
    [NonSerialized]
    public Action onGameStart;
    [NonSerialized]
    public Action onGameClear;

    [NonSerialized]
    public Action onPause;
    [NonSerialized]
    public Action onPauseResume;
    [NonSerialized]
    public Action onGameGiveUp;

    [NonSerialized]
    public Action<Transform> onAlert;

    [NonSerialized]
    public Action onPlayerDetected;
    [NonSerialized]
    public Action onPlayerDowned;
}
