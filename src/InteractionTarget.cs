/*
 * Base for objects the player can interact with: Start waits one frame at a time until the
 * gameplay loader reports loaded, then calls the subclass Init. Trigger contacts go to isPlayer
 * for an interactable player and to NotPlayer for everything else. The Interactable setter keeps
 * the interaction manager and onInteractableChanged listeners in step.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class InteractionTarget : MonoBehaviour {
    bool _Interactable;
    public bool Interactable
    {
        get
        {
            return _Interactable;
        }
        set
        {
            _Interactable = value;
            if (!value)
                SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
            if (onInteractableChanged != null)
                onInteractableChanged();
        }
    }
    public Action onInteractableChanged;
    public float TimeToFill;

    IEnumerator Start () {
        while (!SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded)
        {
            yield return null;
        }
        Init();
    }
    protected abstract void Init();
    void OnTriggerEnter(Collider other)
    {
        // A player touching a non-interactable target also goes to NotPlayer.
        if (other.tag == "Player" && Interactable)
        {
            isPlayer();
        }
        else
        {
            NotPlayer(other);
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
            SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
    }
    public abstract void isPlayer();
    public abstract void NotPlayer(Collider other);
    public abstract void Interact(bool byscript = false);
    public abstract void Drop();
}
