/*
 * An enemy that blocks player hits from the front, turns to fight back, and parries if its weapon
 * is out.
 */
using UnityEngine;

public class EnemyL2 : Enemy
{
    [Tooltip("The angle in front of the entity where attacks are blocked. (Not just the angle from center)")]
    public float BlockAngle = 180f;

    /// <summary>
    /// Only a Player can damage it, and only from outside the blocking arc.
    /// </summary>
    public override bool CanBeDamagedBy(Entity SourceEntity)
    {
        if (SourceEntity is Player entity)
        {
            Vector3 directionToPlayer = (entity.transform.position - transform.position).normalized;
            // The arc is centred on the facing: BlockAngle 180 gives cos 90° = 0, so any player in
            // the front half is blocked.
            bool successBlock = Vector3.Dot(transform.forward, directionToPlayer) >= Mathf.Cos(Mathf.Deg2Rad * BlockAngle / 2);
            if (successBlock)
            {
                // fire back
                Target = entity;
                ChangeAction(AiAction.Aim, GetRandomDuration(AimDuration));

                // Parry sets Stagger after the Aim above, so an enemy caught mid-attack staggers
                // instead of aiming.
                if (Weapon.gameObject.activeInHierarchy)
                // in attack condition
                    Parry(-directionToPlayer);

                else
                {
                    if (SparksSystem != null)
                    {
                        SparksSystem.transform.rotation = Quaternion.LookRotation(directionToPlayer, Vector3.up);
                        SparksSystem.Play(); // Play new VFX
                        AkSoundEngine.PostEvent("EnemySwordBlock", gameObject);
                    }
                }

                // push player back
                Target.GetComponent<PlayerController>().KnockBack(directionToPlayer);
            }
            return !successBlock;
        }

        return false;
    }
}
