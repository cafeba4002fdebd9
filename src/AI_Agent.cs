using UnityEngine;
using System.Collections;

/// <summary>
/// Base of every agent with health: the player, zombies and bystanders derive from it, and a
/// barricade uses it as is. Init runs when the agent first starts and again on every later
/// enable, so pooled enemies re-initialise on each respawn.
/// </summary>
public class AI_Agent : MonoBehaviour
{
    private const string LogPrefix = "AI_Agent ";

    public enum _AI_Type
    {
        Enemy_AI,
        Neutral_AI
    }

    /// <summary>
    /// Agents that are not enemies (player, barricades, bystanders) count as neutral.
    /// </summary>
    public _AI_Type AIType = _AI_Type.Neutral_AI;
    public int BaseHealth = 100;
    /// <summary>
    /// Root bone of the skinned body; zombies eat a bystander at its root bone.
    /// </summary>
    public GameObject root_bone;
    /// <summary>
    /// What a zombie attacks: the player or a barricade in its way; null while it has none.
    /// </summary>
    [Header("AI")]
    public GameObject CurrentTarget;
    /// <summary>
    /// The body a zombie was sent to eat; null while it has none.
    /// </summary>
    public GameObject EatTarget;
    /// <summary>
    /// Set before a spawn: an arena zombie hunts the player from the start.
    /// </summary>
    public bool ArenaMode;
    /// <summary>
    /// Push given to the ragdoll bodies by a grenade.
    /// </summary>
    [Header("Explosion")]
    public float ExplosionForce = 1000f;
    public float ExplosionRadius = 10f;

    /// <summary>
    /// Raised after every change of Health.
    /// </summary>
    public event System.Action OnHealthChanged;

    private int _Health;
    public virtual int Health
    {
        get
        {
            return _Health;
        }
        set
        {
            _Health = value;
            if (OnHealthChanged != null)
            {
                OnHealthChanged();
            }
        }
    }

    [SerializeField]
    private bool _ShowOnRadar = true;
    /// <summary>
    /// Shows or hides the radar marks among the children.
    /// </summary>
    public bool ShowOnRadar
    {
        get
        {
            return _ShowOnRadar;
        }
        set
        {
            _ShowOnRadar = value;
            foreach (RadarMark mark in GetComponentsInChildren<RadarMark>(true))
            {
                if (mark.gameObject != gameObject)
                {
                    mark.gameObject.SetActive(value);
                }
            }
        }
    }

    private bool Started;
    private bool Eaten;
    private int ExplosionFrame = -1;

    /// <summary>
    /// The first Init waits for Start, so every object of the scene is awake; later enables
    /// (a pooled enemy spawned again) run it at once.
    /// </summary>
    void Start()
    {
        Started = true;
        Init();
    }

    void OnEnable()
    {
        if (Started)
        {
            Init();
        }
    }

    public virtual void Init()
    {
        Health = BaseHealth;
    }

    public virtual void TakeDamage(int DamageValue)
    {
        Health -= DamageValue;
    }

    /// <summary>
    /// A dead agent is no longer anything's target. Must not set Health: health handlers call Die.
    /// </summary>
    public virtual void Die()
    {
        Debug.Log(LogPrefix + name + " died", this);
        NewAI ai = NewAI.GetInstance();
        if (ai != null)
        {
            ai.RemoveNeutralUnit(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        TriggerEnterAction(other);
    }

    /// <summary>
    /// Called for every collider entering one of this agent's triggers.
    /// </summary>
    protected virtual void TriggerEnterAction(Collider other)
    {
    }

    /// <summary>
    /// Health handler of prey (bystanders): at zero it stops being a target, dies, and its body
    /// calls the zombies near to eat it.
    /// </summary>
    protected void EatTrigger()
    {
        if (Health > 0)
        {
            Eaten = false;
            return;
        }
        if (Eaten)
        {
            return;
        }
        Eaten = true;
        Debug.Log(LogPrefix + name + " is prey now", this);
        NewAI ai = NewAI.GetInstance();
        if (ai != null)
        {
            ai.RemoveNeutralUnit(gameObject);
            ai.CallToEat(root_bone != null ? root_bone : gameObject);
        }
        Die();
    }

    /// <summary>
    /// Message from bullets, arrows and stuck grenades (also relayed by Sender). A shot enemy
    /// rages at the player.
    /// </summary>
    void Hit(int damage)
    {
        if (Health <= 0)
        {
            return;
        }
        TakeDamage(damage);
        if (AIType == _AI_Type.Enemy_AI)
        {
            NewAI ai = NewAI.GetInstance();
            if (ai != null)
            {
                ai.Alert(gameObject);
            }
        }
    }

    /// <summary>
    /// Message from a grenade (also relayed by DamageRedirect): kills the agent and throws its
    /// ragdoll away from the blast. Several body parts relay one blast, so only the first message
    /// of a frame counts.
    /// </summary>
    void Explosion(Vector3 origin)
    {
        if (ExplosionFrame == Time.frameCount)
        {
            return;
        }
        ExplosionFrame = Time.frameCount;
        if (Health > 0)
        {
            TakeDamage(Health);
        }
        Ragdoll ragdoll = GetComponent<Ragdoll>();
        // Ragdoll switches off the animator and the nav agent, so it needs both.
        if (ragdoll != null && GetComponent<Animator>() != null && GetComponent<UnityEngine.NavMeshAgent>() != null)
        {
            ragdoll.ToRagdollExplode();
            StartCoroutine(ThrowRagdoll(origin));
        }
    }

    /// <summary>
    /// Ragdoll clears the bodies' velocities one frame after going physical, so the push comes
    /// after that.
    /// </summary>
    private IEnumerator ThrowRagdoll(Vector3 origin)
    {
        yield return null;
        yield return null;
        foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
        {
            if (!r.isKinematic)
            {
                r.AddExplosionForce(ExplosionForce, origin, ExplosionRadius, 1.0f);
            }
        }
    }
}
