/*
 * Looks up attack parameters set in the inspector by list index; an index outside the list throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackParameterHolder : MonoBehaviour
{
    [SerializeField] private List<AttackParameterContainer> attackParameterList = new();

    public AttackParameterContainer GetAttackParameter(int id)
    {
        return attackParameterList[id];
    }
}
