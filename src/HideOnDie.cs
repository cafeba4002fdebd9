/*
 * Keeps this object active only while the parent AI_Agent's health is above zero, re-checking on
 * every health change event.
 */
using UnityEngine;

public class HideOnDie : MonoBehaviour 
{
    AI_Agent aiAgent;

    void Start()
    {
        aiAgent = aiAgent ?? GetComponentInParent<AI_Agent>();
        // The subscription stays in place while the object is inactive, so a later health rise
        // reactivates it.
        aiAgent.OnHealthChanged += CheckHealth;
    }

    void CheckHealth()
    {
        gameObject.SetActive(aiAgent.Health > 0);
    }
}
