using UnityEngine;

public class Health : MonoBehaviour
{
    public float health = 100;

    public void OnTakeDamage(float damage)
    {
        health -= damage;
        // Zero and below send OnDeath, as Entity counts zero health as dead; each later hit sends it again.
        if(health <= 0)
        {
            SendMessageUpwards("OnDeath", SendMessageOptions.DontRequireReceiver);
        }

        Debug.Log("Took damage! : " + damage.ToString());
    }
}
