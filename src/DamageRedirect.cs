/*
 * Forwards TakeDamage and Explosion messages received by this object to the Receiver object.
 */
using UnityEngine;

public class DamageRedirect : MonoBehaviour 
{
    public GameObject Receiver;

	void TakeDamage(int value)
    {
        
        Receiver.SendMessage("TakeDamage", value, SendMessageOptions.DontRequireReceiver);
    }

    void Explosion(Vector3 traget)
    {
        Receiver.SendMessage("Explosion", traget, SendMessageOptions.DontRequireReceiver);
    }
}
