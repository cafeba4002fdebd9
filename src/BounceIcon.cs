/*
 * Pulses a layout element's minimum size between 75% and 100% of startSize, about every 0.63 s, on
 * real time, so timeScale does not affect it.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

[UsedImplicitly]
public class BounceIcon : MonoBehaviour {
    public LayoutElement LE;
    public float startSize = 50;
    
    void Update() 
    {
        LE.minHeight = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 5)) * startSize * 0.25f + startSize * 0.75f;
        LE.minWidth = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 5)) * startSize * 0.25f + startSize * 0.75f;
    }
}
