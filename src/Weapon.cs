using UnityEngine;

/// <summary>
/// A trigger on a child of its owner, active only while it strikes.
/// </summary>
public class Weapon : MonoBehaviour
{
    public Entity OwnerEntity;

    [Tooltip("How far ahead of its owner the weapon strikes.")]
    public float reach = 1.5f;

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Two weapons meeting clash, and each parries its own owner.
        Weapon OtherWeapon = other.GetComponent<Weapon>();
        if (OtherWeapon != null)
        {
            OwnerEntity.Parry((OwnerEntity.transform.position - OtherWeapon.transform.position).normalized);
            return;
        }

        Entity Target = other.GetComponentInParent<Entity>();
        if (Target != null && OwnerEntity.CanDamage(Target))
        {
            Target.Damage(1, (Target.transform.position - OwnerEntity.transform.position).normalized);
            SendMessageUpwards("OnWeaponHit", Target, SendMessageOptions.DontRequireReceiver);
        }
    }
}
