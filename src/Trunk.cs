/*
 * Makes a trunk swing over when it is hit from the side it leans toward. An accepted hit flips the
 * direction, plays a sound and starts a coroutine. The coroutine eases the root between this
 * object's rotation and that rotation combined with swingedRotation, following swingCurve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trunk : MonoBehaviour, IDamagable
{
    [SerializeField] private CriAtomSource soundPlayer;

    [SerializeField] private Transform root;
    [SerializeField] private Transform tip;
    [SerializeField] private float acceptAttackAngle;// 根本が支えてくれる角度
    [SerializeField] private float swingTime;// 所要時間
    [SerializeField] private AnimationCurve swingCurve;// 回転の曲線
    [SerializeField] private Quaternion swingedRotation;
    private float dir = 1;// 回転の方向
    /// <summary>
    /// Starting at int.MaxValue lets the first attack id through.
    /// </summary>
    private int lastHitID = int.MaxValue;

    // ダメージを与える際に呼ばれるメソッド
    // attackerはダメージを与えてくるオブジェクトのTransform
    public void AddDamage(Transform attacker, AttackParameterContainer attackParameter)
    {
        // Compares the direction from the tip to the attacker with this object's right axis
        // flipped by dir. Only attacks within acceptAttackAngle degrees of that side move the
        // trunk.
        if(Vector3.Angle(transform.right * dir, attacker.position - tip.position) < acceptAttackAngle)
        {
            dir *= -1;
            StartCoroutine(Swing());
            soundPlayer.Play("Trunk");
        }
    }

    public bool IsDamagable(int attackTempID)
    {
        // A repeated attack id is rejected, so one attack cannot hit twice in a row.
        if(attackTempID == lastHitID)
        {
            return false;
        }
        else
        {
            lastHitID = attackTempID;
        }
        return true;
    }

    private IEnumerator Swing()
    {
        Quaternion to, from = to = transform.rotation;// 元の角度
        // After the first hit dir is -1, which swings from this rotation to the rotation times
        // swingedRotation. The next hit makes dir 1 and swings from that offset back.
        if(dir == 1)
        {
            from *= swingedRotation;
        }
        else
        {
            to *= swingedRotation;
        }
        float time;
        for(time = 0;time < swingTime;time += Time.deltaTime)
        {
            // The curve maps elapsed time, scaled from 0 to 1, to the blend weight. The root is
            // snapped to the end rotation after the loop.
            root.rotation = Quaternion.Lerp(from, to, swingCurve.Evaluate(time / swingTime));
            yield return null;
        }
        root.rotation = to;
    }
}
