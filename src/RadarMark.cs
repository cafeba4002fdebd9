/*
 * Fades and orients a radar mark once gameplay loading finishes. Alpha falls off sharply near
 * FadeoutDistance from the camera, and the mark copies the player's rotation, tilted 90° about X.
 * With InEndlessOnly set, the mark destroys itself outside endless mode.
 */
using System.Collections;
using UnityEngine;

public class RadarMark : MonoBehaviour
{
    Transform Player;
    Transform CameraTransform;
    Transform thisTransform;
    Material CurrentMaterial;
    float Distance;
    Vector3 angle = new Vector3(90f, 0, 0);
    public bool Fadeout = true, Rotate = true, InEndlessOnly = false;
    public float FadeoutDistance = 13.4f;
    bool isEndless;
    bool Loaded;
    void OnEnable()
    {
        StartCoroutine(Init());
    }

    void OnDisable()
    {
        // Stops a pending Init so re-enabling starts it over; Loaded false keeps LateUpdate idle
        // until then.
        StopAllCoroutines();
        Loaded = false;
    }

    public void GetMaterial()
    {
        // Keeps the cached material; the first call takes the renderer's material.
        CurrentMaterial = CurrentMaterial ?? GetComponent<MeshRenderer>().material;
    }

    IEnumerator Init()
    {
        // Waits while there is no loader instance too, since the lines below need it.
        while (SingletonTemporary<LoadGameplayComponent>.GetInstance() == null || !SingletonTemporary<LoadGameplayComponent>.GetInstance().isLoaded)
            yield return null;
        Loaded = true;
        CameraTransform = SingletonTemporary<LoadGameplayComponent>.GetInstance().MainCamera.transform;
        thisTransform = transform;
        Player = SingletonTemporary<LoadGameplayComponent>.GetInstance().PlayerTransform;
        GetMaterial();
        ByteDataParser.BData data = ByteDataParser.ParseByteData(PlayerDataManager.ByteData);
        if (data != null)
        {
            isEndless = data.GameType == ByteDataParser.BData._GameType.SurvivalEndless;
        }
    }

    void LateUpdate()
    {
        if (!Loaded)
            return;

        if (InEndlessOnly && !isEndless)
        {
            Destroy(gameObject);
            return;
        }

        if (Fadeout && CameraTransform && thisTransform && CurrentMaterial)
        {
            // Ratio of squared distances: 6.7 m at the default 13.4 gives 0.25.
            Distance = Mathf.Clamp(Vector3.SqrMagnitude(CameraTransform.position - thisTransform.position) / (FadeoutDistance * FadeoutDistance), 0, 1);
            // Beyond about 13.33 m (sqrt 0.99 × 13.4) the mark is fully transparent.
            if (Distance > 0.99f)
            {
                CurrentMaterial.SetFloat("_Alpha", 0);
                return;
            }
            // Tenth power of the squared ratio, i.e. (d/F)^20: 0.25 leaves alpha near 1, while 13
            // m gives about 0.94^10 ≈ 0.54, so alpha ≈ 0.46.
            Distance = Distance * Distance * Distance * Distance * Distance * Distance * Distance * Distance * Distance * Distance;
            CurrentMaterial.SetFloat("_Alpha", 1 - Distance);
        }
        if (Rotate && Player)
        {
            transform.rotation = Player.localRotation;
            // Tilts the mark 90° about its own X axis after copying the player's rotation.
            transform.Rotate(angle);
        }
    }
}
