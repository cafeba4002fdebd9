/*
 * Switches a character between animated and physics-driven by toggling isKinematic on every child
 * Rigidbody. ToRagdollExplode disables the Animator and NavMeshAgent and hands the bones to
 * physics. After SleepTimer seconds the bodies turn kinematic again, freezing the pose.
 * DestroyRagdoll removes the physics components when RemoveRagdoll is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

public class Ragdoll : MonoBehaviour
{
    Animator Animator;
    AI_Agent aiAgent;
    UnityEngine.NavMeshAgent agent;
    List<Rigidbody> Bodies = new List<Rigidbody>();
    List<CharacterJoint> Joints = new List<CharacterJoint>();
    List<AutoLinkJoint> Linkers = new List<AutoLinkJoint>();
    public bool RemoveRagdoll = true;
    public float SleepTimer = 5;

    /// <summary>
    /// Starts true, so the isRagdoll = false in OnEnable is a real change and makes all bodies
    /// kinematic.
    /// </summary>
    bool State = true;
    public bool isRagdoll
    {
        get { return State; }
        set
        {
            // Setting the current value again does nothing, so the coroutines are not started
            // twice.
            if (value != State)
            {
                if (value)
                {
                    foreach (Rigidbody r in Bodies)
                    {
                        r.isKinematic = false;
                    }
                    // Velocities are zeroed one frame later, and the timer later returns the
                    // bodies to kinematic.
                    StartCoroutine(RagdollFix());
                    StartCoroutine(sTimer());
                }
                if (!value)
                {
                    foreach (Rigidbody r in Bodies)
                    {
                        r.isKinematic = true;
                    }
                }
                State = value;
            }
        }
    }

    void Awake()
    {
        Animator = Animator ?? GetComponent<Animator>();
        aiAgent = aiAgent ?? GetComponent<AI_Agent>();
        agent = agent ?? GetComponent<UnityEngine.NavMeshAgent>();
        Bodies.Clear();
        Bodies.AddRange(GetComponentsInChildren<Rigidbody>());
        Joints.AddRange(GetComponentsInChildren<CharacterJoint>());
        Linkers.AddRange(GetComponentsInChildren<AutoLinkJoint>());
    }

    void OnEnable()
    {
        Animator.enabled = true;
        // Every enable starts in the animated state.
        isRagdoll = false;
    }

    IEnumerator sTimer()
    {
        yield return new WaitForSeconds(SleepTimer);
        isRagdoll = false;
    }

    public void ToRagdoll()
    {

    }

    public void ToRagdollExplode()
    {
        // Animator and agent go off first so they stop moving the bones once physics takes over.
        Animator.enabled = false;
        agent.enabled = false;
        isRagdoll = true;
    }

    IEnumerator RagdollFix()
    {
        yield return null;
        foreach (Rigidbody r in Bodies)
        {
            r.velocity = Vector3.zero;
            r.angularVelocity = Vector3.zero;
        }
    }

    public void DestroyRagdoll()
    {
        if (RemoveRagdoll)
        {
            Bodies.Clear();
            Joints.Clear();
            Linkers.Clear();
            // Components are gathered again at call time instead of reusing the lists from Awake.
            Bodies.AddRange(GetComponentsInChildren<Rigidbody>());
            Joints.AddRange(GetComponentsInChildren<CharacterJoint>());
            Linkers.AddRange(GetComponentsInChildren<AutoLinkJoint>());
            foreach (AutoLinkJoint c in Linkers)
            {
                Destroy(c);
            }
            foreach (CharacterJoint c in Joints)
            {
                Destroy(c);
            }
            foreach (Rigidbody r in Bodies)
            {
                // Rigidbodies on objects whose name contains "knee" are kept.
                if (!r.gameObject.name.Contains("knee"))
                    Destroy(r);
            }
        }
    }

}
