/*
 * Shows one random hair child on enable, or child 0 when Halloween is set.
 */
using UnityEngine;

public class RandomHairs : MonoBehaviour
{

    void OnEnable()
    {
        if (transform.childCount == 0)
            return;
        if (PlayerDataManager.Halloween)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            return;
        }
        if (transform.childCount == 1)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }

        // The range starts at 1, so child 0 is only shown in Halloween mode.
        int r = Utils.RandomRange(1, transform.childCount - 1);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == r);
        }
    }
}
