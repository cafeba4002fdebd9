/*
 * Plays the particle system whenever the object is enabled, and stops and clears it when disabled
 * so that re-enabling starts fresh.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
    public ParticleSystem particles;

    void OnEnable()
    {
        particles = particles ?? GetComponent<ParticleSystem>();
        particles.Play();
    }

    void OnDisable()
    {
        particles.Stop();
        particles.Clear();
    }
}
