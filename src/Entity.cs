/*
 * Base for anything with health, a nameplate and an optional weapon: Damage lowers HealthPoints,
 * shows the new value, plays a hit effect, and starts Kill once health reaches zero. Subclasses
 * decide who can hurt whom through CanDamage and CanBeDamagedBy, and replace Kill or Parry.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Entity : MonoBehaviour
{
    public TextMeshProUGUI Nameplate;

    public Weapon Weapon;
    public ParticleSystem GoopSystem;
    public ParticleSystem SparksSystem;

    public virtual EntityType EntityType => EntityType.Default;
    
    public bool IsDead => HealthPoints <= 0;

    protected virtual void Awake()
    {
        if(Weapon != null)
        {
            // Gives the weapon a reference back to this entity.
            Weapon.OwnerEntity = this;
        }

        UpdateNameplate();
    }
    protected virtual void OnDestroy()
    {
    }

    protected virtual void Update()
    {
        
    }

    public virtual void Damage(float DamagePoints = 1, Vector3 direction = default)
    {
        // This guard stops further damage and a second Kill after death.
        if (IsDead)
            return;

        // Health is clamped at zero, so IsDead turns true exactly when a hit brings it to 0 or
        // below.
        HealthPoints = Mathf.Clamp(HealthPoints - DamagePoints, 0, float.MaxValue);
        UpdateNameplate();

        if (GoopSystem != null)
        {
            GoopSystem.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            GoopSystem.time = 0f; // Reset time
            GoopSystem.Play(); // Play new VFX
        }

        if (IsDead)
        {
            StartCoroutine(Kill());
        }
    }

    public virtual void Parry(Vector3 direction)
    {
        AkSoundEngine.PostEvent("EnemyParry", gameObject);
    }

    protected virtual IEnumerator Kill()
    {
        AkSoundEngine.PostEvent("EnemyHurt", gameObject);
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }

    private void UpdateNameplate()
    {
        // Nameplate must be assigned, since Awake calls this.
        Nameplate.text = HealthPoints.ToString();
    }

    public virtual bool CanDamage(Entity TargetEntity)
    {
        return false;
    }

    public virtual bool CanBeDamagedBy(Entity SourceEntity)
    {
        return true;
    }

    public float HealthPoints = 100;
}
