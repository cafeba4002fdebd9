/*
 * Deactivates its game object timer seconds after each enable.
 */
using UnityEngine;
using System.Collections;

public class HdeOnTimer : MonoBehaviour
{
    public float timer = 0.2f;

    void OnEnable()
    {
        StartCoroutine(Hide());
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(timer);
        gameObject.SetActive(false);
    }
}
