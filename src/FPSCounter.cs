/*
 * Updates a UI text with the measured frame rate every frequency seconds and colours it by value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FPSCounter : MonoBehaviour
{
    public Text counter;
    public float frequency = 0.5f;

    public int FramesPerSec { get; protected set; }

    void Start()
    {
        StartCoroutine(FPS());
    }

    private IEnumerator FPS()
    {
        // Infinite loop executed every "frequency" secconds.
        while (true)
        {
            // Update the FPS var with a simple formula.
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Frames divided by real elapsed time. For example, 30 frames in 0.5 s gives 60.
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);          
            CounterColor();
            counter.text = FramesPerSec + " fps";
        }
    }

    /// <summary>
    /// 30 fps or more shows green, 15 to 29 shows yellow, and below 15 shows red.
    /// </summary>
    void CounterColor()
    {
        counter.color = Color.green;
        if (FramesPerSec < 30)
            counter.color = Color.yellow;

        if (FramesPerSec < 15)
            counter.color = Color.red;
    }
}
