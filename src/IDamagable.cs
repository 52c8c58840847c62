using UnityEngine;

/// <summary>
/// Something the player's attacks can hit; IsDamagable is asked first with the swing's temp ID.
/// </summary>
public interface IDamagable
{
    bool IsDamagable(int attackTempID);
    void AddDamage(Transform attacker, AttackParameterContainer attackParameter);
}
