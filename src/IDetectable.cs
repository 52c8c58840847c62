using UnityEngine;

/// <summary>
/// Something that reacts when it notices the player, or a noise, at target.
/// </summary>
public interface IDetectable
{
    void OnDetectPlayer(Transform target);
}
