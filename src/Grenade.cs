/*
 * A thrown grenade. On enable it is pushed along the main camera's forward direction and given a
 * random spin. Depending on ExplosionType, it explodes when disabled, on first contact, or after a
 * delay once stuck to what it hit. Each explosion registers an AI beacon, spawns an effect, places
 * hole decals on nearby concrete in six directions, and sends Explosion to objects in range. The
 * Collide flag makes only the first contact count for the two collision types.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grenade : MonoBehaviour
{

    public enum _ExplosionType
    {
        OnDestroy,
        OnCollide,
        OnCollideTimer
    }

    public _ExplosionType ExplosionType;
    public float ExplosionRadius;

    public float Force = 300;
    public float TorqueMin = 20;
    public float TorqueMax = 180;

    private Rigidbody rigid;

    RaycastHit hit;

    Collider[] Overlap;
    List<GameObject> Exploded = new List<GameObject>();

    public PhysicMaterial Explosion;
    public PhysicMaterial ExplosionHole;
    public PhysicMaterial HitEffect;

    AudioSource Source;
    Vector3 Origin;

    void OnEnable()
    {
        Source = GetComponent<AudioSource>();

        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody>();
        }
        rigid.isKinematic = false;
        // The force and torque are applied again every time the pooled object is re-enabled.
        rigid.AddForce(Camera.main.transform.forward * Force);
        rigid.AddTorque(Random.Range(TorqueMin, TorqueMax), Random.Range(TorqueMin, TorqueMax), Random.Range(TorqueMin, TorqueMax));
        // Resets the flag so that a reused grenade reacts to its next first contact.
        Collide = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Once a collision has set Collide, later contacts are ignored and play no sound.
        if (Collide)
            return;

        if (ExplosionType == _ExplosionType.OnCollide)
        {
            Collide = true;
            Origin = transform.position;
            ExplodeGrenade();
            // Disabling triggers OnDisable, but that method explodes only for the OnDestroy type,
            // so this grenade explodes once.
            gameObject.SetActive(false);
        }

        if(ExplosionType == _ExplosionType.OnCollideTimer)
        {
            // A beacon with radius 15 is registered at the impact point before the timed explosion
            // is scheduled.
            NewAI.GetInstance().AddBeacon(transform.position, 15);
            if (collision.gameObject.CompareTag("Enemy"))
            {
                if (Physics.Raycast(transform.position, transform.forward, out hit, 1))
                {
                    EffectManager.GetInstance().InstantiateEffect(HitEffect, hit.point, -transform.forward, collision.transform);
                }

                collision.gameObject.SendMessage("Hit", 1);
                // A grenade stuck to an enemy explodes after 2 s, and one stuck to anything else
                // after 5 s.
                StartCoroutine(RemoveByTime(2));
            }
            else
            {
                StartCoroutine(RemoveByTime(5));
            }

            Collide = true;
            // Freezing and parenting the grenade makes it stick to the hit object and move with
            // it.
            rigid.isKinematic = true;            
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;

            transform.parent = collision.transform;
        }

        // For the OnDestroy type, Collide is never set, so the sound restarts on every contact.
        Source.Stop();
        Source.Play();
    }

    IEnumerator RemoveByTime(float timer)
    {
        Origin = transform.position;
        NewAI.GetInstance().AddBeacon(Origin, ExplosionRadius);
        yield return new WaitForSeconds(timer);
        ExplodeGrenade();
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        Origin = transform.position;

        if(ExplosionType == _ExplosionType.OnDestroy)
        {
            ExplodeGrenade();
        }
    }

    void ExplodeGrenade()
    {
        // The AI beacon uses five times the damage radius.
        NewAI.GetInstance().AddBeacon(Origin, ExplosionRadius * 5);
        EffectManager.GetInstance().InstantiateEffect(Explosion, Origin, Vector3.up, null);
        DrawDecals(Vector3.up);
        DrawDecals(Vector3.down);
        DrawDecals(Vector3.forward);
        DrawDecals(Vector3.back);
        DrawDecals(Vector3.left);
        DrawDecals(Vector3.right);

        Overlap = Physics.OverlapSphere(Origin, ExplosionRadius);
        Exploded.Clear();
        for (int i = 0; i < Overlap.Length; i++)
        {
            if (Overlap[i].isTrigger)
            {
                continue;
            }

            // Only colliders on layers 11 and 16 receive the message. Exploded ensures that an
            // object with several colliders in range receives it only once.
            if (Overlap[i].gameObject.layer == 11 || Overlap[i].gameObject.layer == 16)
            {
                if (!Exploded.Contains(Overlap[i].gameObject))
                {
                    Exploded.Add(Overlap[i].gameObject);
                    Overlap[i].gameObject.SendMessage("Explosion", Origin, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        rigid.Sleep();
    }

    void DrawDecals(Vector3 direction)
    {
        if (Physics.Raycast(Origin, direction, out hit, ExplosionRadius)) 
        {
            if (hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name == "Concrete")
            {
                // Decals appear only on colliders whose shared physics material is named
                // "Concrete". Each is pulled 0.01 back along the ray so it sits just in front of
                // the surface.
                EffectManager.GetInstance().InstantiateEffect(ExplosionHole, hit.point - (direction * 0.01f), hit.normal, null, 10);
            }
        }
    }

    bool Collide = false;

}
