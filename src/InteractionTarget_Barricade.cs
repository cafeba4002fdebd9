/*
 * Barricade whose state is the health of its AI_Agent. Init hooks mesh switching and radar
 * visibility to health changes, then starts health at zero in endless survival or at base health
 * otherwise. Interact toggles between rebuilt and destroyed, and UpdateTarget re-registers the
 * prompt with the manager.
 */
using UnityEngine;

public class InteractionTarget_Barricade : InteractionTarget {
    public GameObject Full;
    public GameObject Half;
    public GameObject Destroyed;
    AI_Agent aiAgent;
    protected override void Init()
    {
        aiAgent = aiAgent ?? GetComponent<AI_Agent>();
        aiAgent.OnHealthChanged += ShowBarrcadeMesh;
        aiAgent.Health = ByteDataParser.ParseByteData(PlayerDataManager.ByteData).GameType == ByteDataParser.BData._GameType.SurvivalEndless ? 0 : aiAgent.BaseHealth;
        // Interactable is true only when the barricade starts at zero health, e.g. in endless
        // survival.
        Interactable = aiAgent.Health == 0;
        aiAgent.OnHealthChanged += Radar;
    }

    void Radar()
    {
        aiAgent.ShowOnRadar = Interactable;
    }

    void ShowBarrcadeMesh()
    {
        // Above half of BaseHealth shows Full, above zero Half, zero or less Destroyed; e.g.
        // BaseHealth 100 at 50 shows Half. BaseHealth / 2 is integer division.
        Full.SetActive(aiAgent.Health > aiAgent.BaseHealth / 2);
        Half.SetActive(aiAgent.Health > 0 && !( aiAgent.Health > aiAgent.BaseHealth / 2));
        Destroyed.SetActive(aiAgent.Health <= 0);
        if (aiAgent.Health <= 0)
        {
            aiAgent.Die();
            SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
        }
    }
    public void CoolDown()
    {
        // Interactable turns true again 60 seconds later; Invoke finds the method by its name, so
        // renaming SetInteractable breaks this.
        Invoke("SetInteractable", 60f);
    }
    private void SetInteractable()
    {
        Interactable = true;
    }
    public override void isPlayer()
    {
        UpdateTarget();
    }

    public override void NotPlayer(Collider other)
    {
        // Enemies touching a standing barricade are retargeted onto it.
        if (other.tag == "Enemy" && aiAgent.Health > 0) {
            AI_Agent a = other.GetComponentInParent<AI_Agent>();
            if (a != null && a.CurrentTarget != gameObject)
            {
                a.CurrentTarget = gameObject;
            }
        }
    }
    public override void Interact(bool byscript = false)
    {
        // A destroyed barricade gets full base health and becomes interactable again; any other
        // health drops straight to zero.
        if (aiAgent.Health <= 0)
        {
            aiAgent.Health = aiAgent.BaseHealth;
            Interactable = true;
        }
        else aiAgent.Health = 0;
        UpdateTarget();
    }
    void UpdateTarget()
    {
        SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
        // The prompt reads Destroy while health remains and Construct at zero; the last argument
        // is true only at zero.
        SingletonTemporary<InteractionManager>.GetInstance().SetTarget(this, TimeToFill, aiAgent.Health > 0 ? "Destroy" : "Construct", aiAgent.Health <= 0);
    }
    public override void Drop()
    {

    }
}
