using UnityEngine;

/// <summary>
/// Relay Hit and TakeDamage message to assined object.
/// Usefull for ragdoll to send damage between body and spine.
/// </summary>

public class Sender : MonoBehaviour
{
    public GameObject Destination;

    /// <summary>
    /// Forwards to Destination; a Destination without a receiver is ignored.
    /// </summary>
    void TakeDamage(int DamageValue)
    {
        Destination.SendMessage("TakeDamage", DamageValue, SendMessageOptions.DontRequireReceiver);
    }

    void Hit(int damage)
    {
        Destination.SendMessage("Hit", damage, SendMessageOptions.DontRequireReceiver);
    }
}
