/*
 * A two-leaf sliding door whose coroutines move its leaves between closed and open local positions
 * along a shared time value, 0 closed to 1 open. Because that value is shared, a reversed move
 * continues from where the last one stopped. Init finds the leaves and button screens by child
 * path, records their positions, adds an AudioSource and applies LockedByDefault through isLocked.
 * Interact toggles the door, and a scripted open locks it. A positive CallDelay makes the first
 * open wait, with messages, before the leaves move. The NavMeshObstacle is enabled when closing
 * starts and disabled once the door is fully open.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

[UsedImplicitly]
public class InteractionTarget_Door_Slide : InteractionTarget
{
    public float speed = 1f;
    public float yclosed = 0.1f;
    /// <summary>
    /// The left leaf goes to y = yopen and the right to -yopen: with -1.2, left moves to -1.2 and
    /// right to 1.2.
    /// </summary>
    public float yopen = -1.2f;
    private bool isOpen;
    public bool LockedByDefault;
    private bool _isLocked;
    public float CallDelay = 0;
    public Material Locked;
    public Material Unlocked;
    public Material Wait;
    public AudioClip MoveSound;
    public AudioClip StopSound;
    private AudioSource Source;
    private NavMeshObstacle Obstacle;
    private Transform DoorLeft;
    private Transform DoorRight;
    private MeshRenderer UI1;
    private MeshRenderer UI2;
    private Vector3 DoorLeftPosClosed;
    private Vector3 DoorLeftPosOpen;
    private Vector3 DoorRightPosClosed;
    private Vector3 DoorRightPosOpen;

    /// <summary>
    /// Move progress shared by IEOpen and IEClose, 0 closed and 1 open.
    /// </summary>
    private float time;

    public bool isLocked
    {
        get { return _isLocked; }
        set
        {
            _isLocked = value;
            Interactable = !value;

            // Locking or unlocking an open door halts any move and closes it.
            if (isOpen)
            {
                StopAllCoroutines();
                Close();
            }

            if (value)
            {
                UI1.sharedMaterial = Locked;
                UI2.sharedMaterial = Locked;
                if (onInteractableChanged != null) onInteractableChanged();
            }
            else
            {
                UI1.sharedMaterial = Unlocked;
                UI2.sharedMaterial = Unlocked;
                if (onInteractableChanged != null) onInteractableChanged();
            }
        }
    }

    /// <summary>
    /// The child paths Doors/DoorLeft, Doors/DoorRight, Button1/UI and Button2/UI must exist, or
    /// the lookups below throw on null.
    /// </summary>
    protected override void Init()
    {
        Obstacle = GetComponent<NavMeshObstacle>();

        var groups = new List<AudioMixerGroup>();
        groups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        Source = gameObject.AddComponent<AudioSource>();
        Source.outputAudioMixerGroup = groups.Find(query => query.name == "Effects");

        DoorLeft = transform.FindChild("Doors/DoorLeft");
        DoorRight = transform.FindChild("Doors/DoorRight");

        UI1 = transform.FindChild("Button1/UI").GetComponent<MeshRenderer>();
        UI2 = transform.FindChild("Button2/UI").GetComponent<MeshRenderer>();

        DoorLeftPosClosed = DoorLeft.localPosition;
        DoorRightPosClosed = DoorRight.localPosition;
        DoorLeftPosOpen = new Vector3(DoorLeftPosClosed.x, yopen, DoorLeftPosClosed.z);
        DoorRightPosOpen = new Vector3(DoorRightPosClosed.x, -yopen, DoorRightPosClosed.z);

        // Setting isLocked goes through the setter, which writes UI1 and UI2, so it must follow
        // their lookups. isOpen is still false here, so no close starts.
        isLocked = LockedByDefault;
    }

    public override void isPlayer()
    {
        UpdateTarget();
    }

    public override void NotPlayer(Collider other)
    {
    }

    public override void Interact(bool byscript = false)
    {
        // A scripted call ignores the lock.
        if (isLocked && !byscript) return;

        // Stopping coroutines halts any move or call-delay wait so only the new move runs; time
        // keeps its value.
        StopAllCoroutines();

        if (isOpen)
            Close(byscript);
        else
            Open(byscript);
    }

    private void ForceOpen()
    {
        // Like Open(true) without the move sound: locks the door so players can no longer close
        // it, then opens.
        _isLocked = true;
        Interactable = false;
        UI1.sharedMaterial = Locked;
        UI2.sharedMaterial = Locked;
        if (onInteractableChanged != null) onInteractableChanged();

        if (isOpen) return;
        isOpen = true;

        // A close still running stops, so only the open moves the doors.
        StopAllCoroutines();
        StartCoroutine(IEOpen());
    }

    private void Open(bool byscript = false)
    {
        if (byscript)
        {
            // A scripted open locks the door even when it is already open.
            _isLocked = true;
            Interactable = false;
            UI1.sharedMaterial = Locked;
            UI2.sharedMaterial = Locked;
            if (onInteractableChanged != null) onInteractableChanged();
        }

        if (isOpen) return;
        isOpen = true;

        PlaySound(MoveSound, true);
        // Refreshes the prompt, which now reads "Close".
        if (!byscript) UpdateTarget();

        StartCoroutine(IEOpen());
    }

    private IEnumerator IEOpen()
    {
        if (CallDelay > Mathf.Epsilon)
        {
            Interactable = false;
            UI1.sharedMaterial = Wait;
            UI2.sharedMaterial = Wait;
            if (onInteractableChanged != null) onInteractableChanged();

            MessageBox.GetInstance().ShowMessage("Wait until the elevator arrives", MessageBox.MessageType.Warning, 5f);
            MessageBox.GetInstance().ShowMessage("Survive", MessageBox.MessageType.Warning, 5f);

            while (CallDelay > 0)
            {
                CallDelay -= Time.deltaTime;
                yield return null;
            }

            // CallDelay is zeroed so later opens skip the wait and the prompt shows "Open" rather
            // than "Call"; a door locked meanwhile (a scripted open) stays locked.
            CallDelay = 0f;
            Interactable = !isLocked;
            UI1.sharedMaterial = isLocked ? Locked : Unlocked;
            UI2.sharedMaterial = isLocked ? Locked : Unlocked;
            if (onInteractableChanged != null) onInteractableChanged();
            MessageBox.GetInstance().ShowMessage("Go to elevator", MessageBox.MessageType.Warning, 5f);
        }

        // Each frame advances time by deltaTime times speed, so with speed 1 at 60 fps the slide
        // takes about 60 frames; speed 2 halves that.
        while (time < 1f)
        {
            DoorLeft.localPosition = Vector3.Lerp(DoorLeftPosClosed, DoorLeftPosOpen, time);
            DoorRight.localPosition = Vector3.Lerp(DoorRightPosClosed, DoorRightPosOpen, time);
            time += Time.deltaTime * speed;
            yield return null;
        }

        // The loop exits after a step that reaches 1 without applying it, so the final positions
        // are set exactly.
        DoorLeft.localPosition = DoorLeftPosOpen;
        DoorRight.localPosition = DoorRightPosOpen;
        time = 1;
        yield return null;

        PlaySound(StopSound, false);

        // The obstacle is disabled only once the door is fully open.
        Obstacle.enabled = false;
    }

    private void Close(bool byscript = false)
    {
        // isOpen turns false at once, so the next Interact opens again even mid-slide.
        isOpen = false;
        // A call delay cut short leaves the waiting state: interaction and materials follow the lock.
        Interactable = !isLocked;
        UI1.sharedMaterial = isLocked ? Locked : Unlocked;
        UI2.sharedMaterial = isLocked ? Locked : Unlocked;
        PlaySound(MoveSound, true);
        if (!byscript)
            UpdateTarget();

        StartCoroutine(IEClose());
    }

    private IEnumerator IEClose()
    {
        Obstacle.enabled = true;

        while (time > 0)
        {
            DoorLeft.localPosition = Vector3.Lerp(DoorLeftPosClosed, DoorLeftPosOpen, time);
            DoorRight.localPosition = Vector3.Lerp(DoorRightPosClosed, DoorRightPosOpen, time);
            time -= Time.deltaTime * speed;
            yield return null;
        }

        DoorLeft.localPosition = DoorLeftPosClosed;
        DoorRight.localPosition = DoorRightPosClosed;
        time = 0;
        yield return null;

        PlaySound(StopSound, false);
    }

    private void UpdateTarget()
    {
        InteractionManager.GetInstance().ClearTarget(this);
        // A locked door leaves the prompt cleared. The label is "Close" when open, "Call" while a
        // delay is pending, and otherwise "Open".
        if (!isLocked)
            InteractionManager.GetInstance().SetTarget(this, TimeToFill, isOpen ? "Close" : CallDelay > Mathf.Epsilon ? "Call" : "Open", true);
    }

    public override void Drop()
    {
    }

    public void Lock()
    {
        isLocked = true;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    private void PlaySound(AudioClip clip, bool loop)
    {
        // Stopping first ends the looping move sound before the one-shot stop sound replaces it.
        Source.Stop();
        Source.clip = clip;
        Source.loop = loop;
        Source.Play();
    }
}
