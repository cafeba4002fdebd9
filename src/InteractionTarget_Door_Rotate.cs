/*
 * Door that swings about its local Y axis between two angles when interacted with. Init finds the
 * door, button screens and mixer group, builds the open and closed rotations and applies the
 * default lock. One shared time value from 0 to 1 drives both the open and close coroutines, and
 * every new move stops running coroutines first. Locking closes an open door and swaps the button
 * materials, while ForceOpen locks the door open.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class InteractionTarget_Door_Rotate : InteractionTarget {
    public float speed = 1;
    bool isOpen = false;
    public bool LockedByDefault;
    bool _isLocked;

    public float ClosedRotation;
    public float OpenRotation;
    public Material Locked;
    public Material Unlocked;
    public AudioClip MoveSound;
    public AudioClip StopSound;
    AudioSource Source;
    NavMeshObstacle Obstacle;
    Quaternion QOpen;
    Quaternion QClosed;
    Transform Door;
    /// <summary>
    /// Progress from closed (0) to open (1), shared by IEOpen and IEClose, so a reversal continues
    /// from the current angle; e.g. at speed 1 from time 0.4, a close takes about 0.4 s.
    /// </summary>
    float time;
    MeshRenderer UI1;
    MeshRenderer UI2;

    public bool isLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
            // Interactable is set before the close, so the manager drops this target whenever the
            // door locks.
            Interactable = !value;

            if (isOpen)
            {
                // An open door is closed whenever the lock state is set, whether locking or
                // unlocking.
                StopAllCoroutines();
                Close(false);
            }
            if (value)
            {
                UI1.sharedMaterial = Locked;
                UI2.sharedMaterial = Locked;
                if (onInteractableChanged != null)
                    onInteractableChanged();
            }
            else
            {
                UI1.sharedMaterial = Unlocked;
                UI2.sharedMaterial = Unlocked;
                if (onInteractableChanged != null)
                    onInteractableChanged();
            }                
        }
    }

    protected override void Init()
    {
        Obstacle = GetComponent<NavMeshObstacle>();
        List<AudioMixerGroup> list = new List<AudioMixerGroup>();
        list.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        Source = gameObject.AddComponent<AudioSource>();
        Source.playOnAwake = false;
        // The source plays through the first loaded mixer group named Effects, if there is one.
        Source.outputAudioMixerGroup = list.Find((AudioMixerGroup query) => query.name == "Effects");
        Door = transform.FindChild("Door");
        UI1 = transform.FindChild("Button1/UI").GetComponent<MeshRenderer>();
        UI2 = transform.FindChild("Button2/UI").GetComponent<MeshRenderer>();
        QOpen = Quaternion.Euler(0, OpenRotation, 0);
        QClosed = Quaternion.Euler(0, ClosedRotation, 0);
        // This runs through the isLocked setter, so UI1 and UI2 must already be assigned for the
        // materials and listeners to be set.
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
        if (isLocked)
            return;
        // Stopping first keeps an open and a close from running at the same time.
        StopAllCoroutines();
        if (isOpen)
        {
            Close(byscript);
        }
        else
        {
            Open(byscript);
        }
    }

    void ForceOpen()
    {
        // Writes the backing field directly, skipping the setter's close of an open door.
        _isLocked = true;
        Interactable = false;
        UI1.sharedMaterial = Locked;
        UI2.sharedMaterial = Locked;
        if (onInteractableChanged != null)
            onInteractableChanged();
        if (isOpen == false)
        { 
            isOpen = true;
            // A close still running stops, so only the open turns the door.
            StopAllCoroutines();
            StartCoroutine(IEOpen());
        }
    }
    void Open(bool byscript = false)
    {
        isOpen = true;
        PlaySound(MoveSound, false);
        // Script-driven moves skip refreshing the manager's prompt.
        if(!byscript)
            UpdateTarget();
        StartCoroutine(IEOpen());
    }
    IEnumerator IEOpen()
    {
        while (time < 1)
        {
            Door.localRotation = Quaternion.Lerp(QClosed, QOpen, time);
            time += Time.deltaTime * speed;
            yield return null;
        }
        Door.localRotation = QOpen;
        time = 1f;
        yield return null;
        PlaySound(StopSound, false);
        // The nav-mesh obstacle is removed only once the door is fully open and the stop sound has
        // played.
        Obstacle.enabled = false;
        
    }

    void Close(bool byscript = false)
    {
        isOpen = false;
        PlaySound(MoveSound, false);
        if (!byscript)
            UpdateTarget();
        StartCoroutine(IEClose());
    }

    IEnumerator IEClose()
    {
        // The obstacle comes back as soon as closing begins, before the door reaches closed.
        Obstacle.enabled = true;
        while (time > 0)
        {
            Door.localRotation = Quaternion.Lerp(QClosed, QOpen, time);
            time -= Time.deltaTime * speed;
            yield return null;
        }
        Door.localRotation = QClosed;
        time = 0f;
        yield return null;
        PlaySound(StopSound, false);

        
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
    void UpdateTarget()
    {
        SingletonTemporary<InteractionManager>.GetInstance().ClearTarget(this);
        if (!isLocked)
            SingletonTemporary<InteractionManager>.GetInstance().SetTarget(this, TimeToFill, isOpen ? "Close" : "Open", true);
    }

    void PlaySound(AudioClip clip, bool loop)
    {
        // One source is reused, so a new clip cuts off any clip still playing.
        Source.Stop();
        Source.clip = clip;
        Source.loop = loop;
        Source.Play();
    }
}
