using UnityEngine;

public class ShowRndChildren : MonoBehaviour
{

    /// <summary>
    /// Picks a random child that differs from the last one played. With one child the loop cannot
    /// end.
    /// </summary>
    void Start()
    {
        int rnd;
        do
        {
            rnd = Utils.RandomRange(0, transform.childCount - 1);
        } while (PlayerDataManager.LastSountrack == rnd);
        transform.GetChild(rnd).gameObject.SetActive(true);
        PlayerDataManager.LastSountrack = rnd;
    }
}
