/*
 * An enemy whose attack lunge moves at twice its MoveSpeed.
 */
using UnityEngine;

public class EnemyL1 : Enemy
{
    protected override float AttackMoveSpeed => MoveSpeed * 2;
}
