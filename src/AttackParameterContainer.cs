/*
 * Holds one attack's tuning values, plus a runtime ID that tells separate swings of the same
 * attack apart.
 */
using System;
using UnityEngine;

[Serializable]
public class AttackParameterContainer
{
    public string name;

    public int damage;

    public float speedHitStop;
    public float waitHitStop;

    public float blowPower;
    public float blowupPower;
    public float blowTorque;

    [NonSerialized]
    private int _tempID;

    public int tempID() { return _tempID; }

    public void GenerateTempID()
    {
        int tempID;
        // Rerolls until the new ID differs from the current one.
        do
        {
            tempID = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        } while (_tempID == tempID);
        _tempID = tempID;
    }

    public Vector3 CalcForce(Vector3 forceDir)
    {
        // Example: blowupPower 2, blowPower 5 and direction (3,0,4) give (3,2,4).
        return Vector3.up * blowupPower + forceDir.normalized * blowPower;
    }
}
