using UnityEngine;

public class ShowRndChildren : MonoBehaviour
{

    /// <summary>
    /// Picks a random child that differs from the last one played; a single child is always taken.
    /// </summary>
    void Start()
    {
        int rnd;
        do
        {
            rnd = Utils.RandomRange(0, transform.childCount - 1);
        } while (PlayerDataManager.LastSountrack == rnd && transform.childCount > 1);
        transform.GetChild(rnd).gameObject.SetActive(true);
        PlayerDataManager.LastSountrack = rnd;
    }
}
