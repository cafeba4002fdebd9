/*
 * A physics projectile that is pushed along the main camera's forward direction each time it is
 * enabled. It sticks to the first thing it hits by going kinematic and parenting to it, and on an
 * "Enemy" it spawns a hit effect and sends a Hit message.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class Arrow : MonoBehaviour 
{
	private Rigidbody rigid;
	private bool Collide;
	public float Force = 300;

	public PhysicMaterial HitEffect;
	
	RaycastHit hit;

	void OnEnable()
	{
		if (rigid == null) 
		{
			rigid = GetComponent<Rigidbody>();
		}

		rigid.isKinematic = false;
		rigid.AddForce(Camera.main.transform.forward * Force);
		// Resetting the flag on enable lets a reused arrow stick again; later collisions are
		// ignored until then.
		Collide = false;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		Debug.Log(collision.gameObject.name);
		
		if (Collide) return;
		Collide = true;

		rigid.isKinematic = true;
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		
		transform.parent = collision.transform;
		if (collision.gameObject.CompareTag("Enemy"))
		{
			if (Physics.Raycast(transform.position, transform.forward, out hit, 1))
			{
				EffectManager.GetInstance().InstantiateEffect(HitEffect, hit.point, -transform.forward, collision.transform);
			}
		}
		
		if (collision.gameObject.CompareTag("Enemy"))
			collision.gameObject.SendMessage("Hit", 10000);
	}
}
