/*
 * Bobs the hand vertically in a sine wave while any movement axis is non-zero, and eases it back
 * to its local origin when movement stops.
 */
using UnityEngine;

public class HandBobbing : MonoBehaviour
{

    public float Amplitude;
    public float Frequency;

    Vector3 position;
    float timer;
    float returnProgress;
    // Update is called once per frame
    void Update()
    {
        if (Mathf.Abs(InputAxisWrapper.GetAxis("Horizontal")) > Mathf.Epsilon ||
             Mathf.Abs(InputAxisWrapper.GetAxis("Vertical")) > Mathf.Epsilon)
        {
            returnProgress = 0;
            // Swings around the local origin that the hand eases back to.
            position = transform.localPosition;
            // The timer is never reset, so the bob resumes its phase from where it stopped.
            timer += Time.deltaTime;
            transform.localPosition = new Vector3(
             position.x,
            Mathf.Sin(timer * Frequency) * Amplitude,
            position.z);
        }
        
        else
        {
            if (returnProgress < 1)
            {
                // The lerp factor grows by Frequency / 2 per second. At Frequency 4, it reaches 1,
                // and the hand settles at the origin, after 0.5 s.
                returnProgress += Time.deltaTime * (Frequency / 2);
                transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, returnProgress);
            }
        }
    }
}
