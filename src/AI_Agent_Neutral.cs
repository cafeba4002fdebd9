/*
 * A neutral agent that serves as bait: Init registers it with NewAI and sets Health from
 * BaseHealth, and when an enemy enters its trigger, that enemy is pointed at this agent's root
 * bone and switched to eating. Any damage sets Health straight to 0.
 */
using UnityEngine;

public class AI_Agent_Neutral : AI_Agent
{
    public override void Init()
    {
        if (root_bone == null)
        {
            root_bone = GetComponentInChildren<SkinnedMeshRenderer>().rootBone.gameObject;
        }
        AIType = _AI_Type.Neutral_AI;
        OnHealthChanged += EatTrigger;
        Health = BaseHealth;
        NewAI.GetInstance().RegisterNeutralUnit(gameObject);
    }

    protected override void TriggerEnterAction(Collider other)
    {
        if (other.tag == "Enemy")
        {
            AI_Agent_Enemy e = other.GetComponentInParent<AI_Agent_Enemy>();
            // Only a live enemy with neither a chase target nor an eat target is claimed, so a
            // busy enemy keeps its task.
            if (e.Health > 0 && e.CurrentTarget == null && e.EatTarget == null)
            {
                e.EatTarget = root_bone;
                e.GetUnit().SetEat();
            }
        }
    }

    public override void TakeDamage(int DamageValue)
    {
        Health = 0;
    }

    public override void Die()
    {

    }

    private void OnDestroy()
    {
    }
}
