/*
 * An interaction target that shows text as its prompt when the player is in range. Interacting
 * advances ScriptEditor's step, plays InteractSound, and hides the prompt; Enable and Disable
 * toggle Interactable.
 */
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class InteractionTarget_SendMessage : InteractionTarget {
    public string text;
    public AudioClip InteractSound;
    public bool InteractableByDefault = true;
    public bool NextScriptStep;
    
    protected override void Init() {
        Interactable = InteractableByDefault;
    }
    
    public override void isPlayer() {
        InteractionManager.GetInstance().SetTarget(this, TimeToFill, text, true); // Show UI icon
    }

    public override void NotPlayer(Collider other) {
    }

    public override void Interact(bool byscript = false) {
        ScriptEditor.GetInstance().NextStep();
        if (InteractSound != null)
            Camera.main.SendMessage("PlaySound", InteractSound.name);
        InteractionManager.GetInstance().ClearTarget(this); // Hide
    }
    
    public override void Drop() {
    }

    public void Enable()
    {
        Interactable = true;
    }

    public void Disable()
    {
        Interactable = false;
    }
}
