using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Remembers the normal colour of the Text beside it, so code that recolours the text (a
/// highlighted leaderboard row) can put it back with UpdateUIColor.
/// </summary>
public class SetUIColor : MonoBehaviour
{
    private Text UIText;
    private Color NormalColor;
    private bool Stored;

    void Awake()
    {
        Store();
    }

    /// <summary>
    /// Taken once, the first time the text is seen, before anything recolours it.
    /// </summary>
    private void Store()
    {
        if (Stored)
        {
            return;
        }
        UIText = GetComponent<Text>();
        if (UIText != null)
        {
            NormalColor = UIText.color;
            Stored = true;
        }
    }

    public void UpdateUIColor()
    {
        Store();
        if (UIText != null)
        {
            UIText.color = NormalColor;
        }
    }
}
