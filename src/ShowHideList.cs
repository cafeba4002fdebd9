/*
 * Activates each ToShow object and deactivates each ToHide object, on Awake, on Start, or when
 * ShowHide is called.
 */
using UnityEngine;

public class ShowHideList : MonoBehaviour
{

    public GameObject[] ToShow;
    public GameObject[] ToHide;
    public bool ShowHideOnAwake;
    public bool ShowHideOnStart;

    void Awake()
    {
        // Show runs before Hide, so an object in both lists ends up hidden.
        if (ShowHideOnAwake)
        {
            Show();
            Hide();
        }
    }

    void Start()
    {
        if (ShowHideOnStart)
        {
            Show();
            Hide();
        }
    }

    public void ShowHide()
    {
        Show();
        Hide();
    }

    void Show()
    {
        // A null or empty list is skipped.
        if (ToShow == null || ToShow.Length == 0)
            return;
        foreach (GameObject go in ToShow)
        {
            go.SetActive(true);
        }
    }
    void Hide()
    {
        if (ToHide == null || ToHide.Length == 0)
            return;
        foreach (GameObject go in ToHide)
        {
            go.SetActive(false);
        }
    }
}
