/*
 * An enemy that can dash at targets and lunges at DashSpeed when attacking.
 */
using UnityEngine;

public class EnemyL3 : Enemy
{
    protected override bool CanDash => true;

    protected override float AttackMoveSpeed => DashSpeed;

    protected override void UpdateAiming()
    {
        base.UpdateAiming();
    }
}
