/*
 * The player's entity: it can hurt only enemies that accept the hit, tells the HUD when hit while
 * alive, and ends the level instead of being destroyed on death.
 */
using System.Collections;
using UnityEngine;

public class Player : Entity
{
    public override EntityType EntityType => EntityType.Player;

    public override bool CanDamage(Entity TargetEntity)
    {
        return TargetEntity.EntityType == EntityType.Enemy && TargetEntity.CanBeDamagedBy(this);
    }

    protected override IEnumerator Kill()
    {
        LevelController.Instance.InterruptLevel();
        yield break;
    }

    public override void Damage(float DamagePoints = 1, Vector3 direction = default)
    {
        if (!IsDead)
        {
            HUDController.Instance.OnPlayerTakeDamage();
        }
        base.Damage(DamagePoints, direction);
        AkSoundEngine.PostEvent("PlayerHurt", gameObject);
    }
}
