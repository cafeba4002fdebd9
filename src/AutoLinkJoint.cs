/*
 * On awake, connects this object's CharacterJoint to the nearest Rigidbody from its parent upward;
 * without a joint it only logs.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class AutoLinkJoint : MonoBehaviour
{
	CharacterJoint Joint;
	Rigidbody rb;

	void Awake ()
    {
		Joint = GetComponent<CharacterJoint>();
		if (Joint != null)
        {
			rb = transform.parent.GetComponentInParent<Rigidbody> ();
			Joint.connectedBody = rb;
		}
        else
        {
			Debug.Log(gameObject.name + " unable to find rigidbody in parents");
		}
	}
}
