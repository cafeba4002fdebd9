/*
 * Pins shadow objects under the pelvis and both ankles: each frame a shadow takes its bone's x and
 * z, and sits at this object's height plus delta. Init must run first, because it finds the bones
 * and shadows by name among all children, including inactive ones. Until Init runs, or for any
 * pair where either transform was not found, Update leaves that shadow alone.
 */
using UnityEngine;

public class CharacterShadows : MonoBehaviour
{
    public string PelvisKey = "root hips";
    public string PelvisShadowKey = "Pelvis Shadow";
    Transform Pelvis;
    Transform PelvisShadow;

    public string LeftLegKey = "left ankle";
    public string LeftLegShadowKey = "Left Shadow";
    Transform Left_Leg;
    Transform Left_Leg_Shadow;
    public string RightLegKey = "right ankle";
    public string RightLegShadowKey = "Right Shadow";
    Transform Right_Leg;
    Transform Right_Leg_Shadow;

    Transform[] Structure;

    [Range(0.00f,1.00f)]
    public float delta = 0.15f;

    public void Init()
    {
        // Includes inactive children. When several names match a key, the last one in this array
        // wins.
        Structure = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in Structure)
        {
            if (CheckKey(PelvisKey, t.name))
                Pelvis = t;

            if (CheckKey(PelvisShadowKey, t.name))
                PelvisShadow = t;

            if (CheckKey(LeftLegKey, t.name))
                Left_Leg = t;

            if (CheckKey(LeftLegShadowKey, t.name))
                Left_Leg_Shadow = t;

            if (CheckKey(RightLegKey, t.name))
                Right_Leg = t;

            if (CheckKey(RightLegShadowKey, t.name))
                Right_Leg_Shadow = t;
                
        }
    }

    /// <summary>
    /// A name matches when it contains every space-separated word of the key, in any order. For
    /// example, "left ankle" matches "ankle_left" but not "left knee".
    /// </summary>
    bool CheckKey(string key, string objectname)
    {
        bool value = true;
        foreach (string obj in key.Split(' '))
            value &= objectname.Contains(obj);
        return value;
    }

    void Update()
    {
        if (Pelvis != null && PelvisShadow != null)
            SetShadowPosition(ref PelvisShadow, ref Pelvis);

        if (Left_Leg != null && Left_Leg_Shadow != null)
            SetShadowPosition(ref Left_Leg_Shadow, ref Left_Leg);

        if (Right_Leg != null && Right_Leg_Shadow != null)
            SetShadowPosition(ref Right_Leg_Shadow, ref Right_Leg);
    }

    void SetShadowPosition(ref Transform shadow, ref Transform reference)
    {
        if (shadow == null || reference == null)
            return;

        // Uses this object's height, not the bone's, so the shadow stays at ground level as the
        // bone rises.
        shadow.position = new Vector3(reference.position.x, transform.position.y + delta, reference.position.z);
    }
}
