/*
 * A world-space marker that waits for gameplay loading, then turns about the vertical axis to face
 * the camera while visible and grows in or shrinks away depending on camera distance. When
 * InEndlessOnly is set in a non-endless game, it destroys itself the first time it becomes
 * visible. When isInteractionTarget is set, it tints green or red by the parent
 * InteractionTarget's Interactable flag, updating through onInteractableChanged, which OnDestroy
 * unsubscribes from.
 */
using JetBrains.Annotations;
using System.Collections;
using UnityEngine;

[UsedImplicitly]
public class Billboard : MonoBehaviour {
    public bool InEndlessOnly = true;
    public bool Fadeout = true;
    public float FadeoutDistance = 10f;
    public bool isInteractionTarget = true;
    /// <summary>
    /// A full grow or shrink takes about 1/8 second of game time.
    /// </summary>
    const int speed = 8;
    Transform CameraTransform;
    Transform thisTransform;
    float fadeouttime;
    InteractionTarget target;
    bool isEndless;
    bool Loaded;
    bool isVivsible;
    Material CurrentMaterial;
    float Distance;
    Vector3 ZeroScale;
    Vector3 BaseScale;

    IEnumerator Start()
    {
        while (!LoadGameplayComponent.GetInstance().isLoaded)
        {
            yield return null;
        }
        Loaded = true;

        CameraTransform = CameraTransform ?? Camera.main.transform;
        thisTransform = thisTransform ?? transform;
        isEndless = ByteDataParser.ParseByteData(PlayerDataManager.ByteData).GameType == ByteDataParser.BData._GameType.SurvivalEndless;

        BaseScale = transform.localScale;
        // The hidden shape has zero height and 1.5 times the width, which is what the scale
        // formula gives at fadeouttime 0 (up 0, right 1.5).
        ZeroScale = new Vector3(BaseScale.x * 1.5f, 0, BaseScale.z);

        GetMaterial();
        // The alpha formula also gives 1 at fadeouttime 0; it falls to 0 by fadeouttime 0.5 and
        // stays 0 up to 1.
        CurrentMaterial.SetFloat("_Alpha", 1);
        transform.localScale = ZeroScale;

        if (isInteractionTarget)
        {
            target = gameObject.GetComponentInParent<InteractionTarget>();
            target.onInteractableChanged += UpdateTarget;
            UpdateTarget();
        }
    }

    void OnDestroy()
    {
        if (target != null)
        {
            target.onInteractableChanged -= UpdateTarget;
        }
    }

    void UpdateTarget()
    {
        CurrentMaterial.SetColor("_Color", target.Interactable ? Color.green : Color.red);
    }

    void GetMaterial()
    {
        CurrentMaterial = GetComponent<MeshRenderer>().material;
    }

    void OnBecameVisible()
    {
        isVivsible = true;
    }

    void OnBecameInvisible()
    {
        isVivsible = false;
    }

    void Update()
    {
        if (!Loaded || !isVivsible) return;

        if (InEndlessOnly && !isEndless)
        {
            Destroy(gameObject);
            return;
        }

        if (Fadeout)
        {
            // This is squared distance over squared FadeoutDistance. With FadeoutDistance 10, a
            // camera 5 away gives 25/100 = 0.25; from about 9.95 away or more it reaches 0.99 and
            // counts as far.
            Distance = (Mathf.Clamp(
                  Vector3.SqrMagnitude(CameraTransform.position - thisTransform.position) / (FadeoutDistance * FadeoutDistance),
                  0f,
                  1f));

            if (Distance >= 0.99f)
            {
                if (fadeouttime > Mathf.Epsilon)
                {
                    Mathf.Clamp(fadeouttime -= Time.deltaTime * speed, 0, 1);

                    // At fadeouttime 1 the scale equals BaseScale. Width widens only while
                    // Lerp(1.5, 0, t) is above 1, that is for t below 1/3; at t = 0.2 the width is
                    // 1.2 times.
                    transform.localScale = Vector3.Scale(BaseScale,
                        (Vector3.up * Mathf.Lerp(0f, 1f, fadeouttime))
                        + (Vector3.right * Mathf.Clamp(Mathf.Lerp(1.5f, 0f, fadeouttime), 1f, 1.5f))
                        + Vector3.forward);

                    CurrentMaterial.SetFloat("_Alpha", Mathf.Clamp(Mathf.Lerp(1, -1, fadeouttime), 0, 1));
                }
                else
                {
                    // Once fully shrunk, the early return also skips the facing rotation below.
                    return;
                }
            }
            else if (fadeouttime < 0.99f)
            {
                Mathf.Clamp(fadeouttime += Time.deltaTime * speed, 0, 1);

                transform.localScale = Vector3.Scale(BaseScale,
                    (Vector3.up * Mathf.Lerp(0f, 1f, fadeouttime))
                    + (Vector3.right * Mathf.Clamp(Mathf.Lerp(1.5f, 0f, fadeouttime), 1f, 1.5f))
                    + Vector3.forward);

                CurrentMaterial.SetFloat("_Alpha", Mathf.Clamp(Mathf.Lerp(1, -1, fadeouttime), 0, 1));
            }
        }

        // Only the yaw of the look rotation is kept, because x and z Euler angles are scaled to
        // zero, so the marker stays upright.
        transform.rotation = Quaternion.Euler(Vector3.Scale(
            Quaternion.LookRotation(CameraTransform.position - thisTransform.position).eulerAngles,
            Vector3.up));
    }
}
