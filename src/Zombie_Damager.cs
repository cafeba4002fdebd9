using UnityEngine;

/// <summary>
/// Sits on a zombie's biting collider (hand or mouth, a trigger). NewAI opens a bite about once a
/// second while the zombie is in reach of its target; a bite that reaches the player or a
/// barricade, at once or by touching it while the bite is open, deals Damage once.
/// </summary>
public class Zombie_Damager : MonoBehaviour
{
    private const string LogPrefix = "Zombie_Damager ";

    public int Damage = 10;
    /// <summary>
    /// How far from this collider's position a bite reaches.
    /// </summary>
    public float Reach = 0.75f;
    /// <summary>
    /// How long a bite stays open for a touch.
    /// </summary>
    public float BiteTime = 0.4f;

    private AI_Agent Owner;
    private float Open;
    private bool Landed;

    /// <summary>
    /// Called once when the pooled zombie is built: the collider only senses, it does not push.
    /// </summary>
    public void Init()
    {
        Collider c = GetComponent<Collider>();
        if (c != null)
        {
            c.isTrigger = true;
        }
        if (Owner == null)
        {
            Owner = GetComponentInParent<AI_Agent>();
        }
        Open = 0;
        Landed = false;
    }

    public void SetOwner(AI_Agent owner)
    {
        Owner = owner;
    }

    /// <summary>
    /// Opens a bite; true when it reached a victim at once.
    /// </summary>
    public bool Bite()
    {
        Landed = false;
        Open = BiteTime;
        foreach (Collider c in Physics.OverlapSphere(transform.position, Reach))
        {
            if (TryBite(c))
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        if (Open > 0)
        {
            Open -= Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (Open > 0)
        {
            TryBite(other);
        }
    }

    /// <summary>
    /// Only the player (its CharacterController, tagged Player) and barricades are bitten; a bite
    /// lands once, and never from a dead zombie or on a dead victim.
    /// </summary>
    private bool TryBite(Collider other)
    {
        if (Landed || other.isTrigger || (Owner != null && Owner.Health <= 0))
        {
            return false;
        }
        AI_Agent victim = null;
        if (other.CompareTag("Player"))
        {
            victim = other.GetComponentInChildren<Agent_Human>();
        }
        else
        {
            AI_Agent a = other.GetComponentInParent<AI_Agent>();
            if (a != null && a.GetComponent<InteractionTarget_Barricade>() != null)
            {
                victim = a;
            }
        }
        if (victim == null || victim.Health <= 0)
        {
            return false;
        }
        Landed = true;
        Open = 0;
        Debug.Log(LogPrefix + (Owner != null ? Owner.name : name) + " bites " + victim.name);
        victim.TakeDamage(Damage);
        if (victim is Agent_Human)
        {
            StatisticsManager.GetInstance().Bites++;
        }
        return true;
    }
}
