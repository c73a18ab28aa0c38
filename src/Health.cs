using UnityEngine;

public class Health : MonoBehaviour
{
    public float health = 100;

    public void OnTakeDamage(float damage)
    {
        health -= damage;
        // Exactly zero does not trigger OnDeath; each later hit below zero sends it again.
        if(health < 0)
        {
            SendMessageUpwards("OnDeath", SendMessageOptions.DontRequireReceiver);
        }

        Debug.Log("Took damage! : " + damage.ToString());
    }
}
