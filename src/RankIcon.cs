/*
 * Rank badge that shows one to five child images tinted with the level material from
 * StatisticsManager, chosen from an integer Value; setting Value redraws the badge at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankIcon : MonoBehaviour {
    int _Value;
    VerticalLayoutGroup layout;
    public int Value
    {
        get
        {
            return _Value;
        }
        set
        {
            _Value = value;
            UpdateIcon();
        }
    }
    void GetLayout()
    {
        if (this.GetComponent<VerticalLayoutGroup>() != null)
        {
            layout = this.GetComponent<VerticalLayoutGroup>();
        }
    }
    void UpdateIcon()
    {
        Material mat = Singleton<StatisticsManager>.GetInstance().GetLevelColor(_Value);
        int k = 0;
        // Values 1 to 25 map to an icon count k of (Value - 1) % 5 + 1, e.g. 7 gives 2 and 25
        // gives 5; any other value, including 0 and negatives, gives 0 and hides every child.
        switch (_Value)
        {
            case 1:
            case 6:
            case 11:
            case 16:
            case 21:
                k = 1;
                break;
            case 2:
            case 7:
            case 12:
            case 17:
            case 22:
                k = 2;
                break;
            case 3:
            case 8:
            case 13:
            case 18:
            case 23:
                k = 3;
                break;
            case 4:
            case 9:
            case 14:
            case 19:
            case 24:
                k = 4;
                break;
            case 5:
            case 10:
            case 15:
            case 20:
            case 25:
                k = 5;
                break;
            default:
                k = 0;
                break;
        }
        if (layout == null)
        {
            GetLayout();
        }
        // The spacing -30 + 6k is clamped to the range -20 to -10, e.g. k 1 gives -24, clamped to
        // -20, k 2 gives -18 and k 4 gives -6, clamped to -10.
        layout.spacing = Mathf.Clamp(-30 + 6 * k, -20, -10);
        int a = 0;
        for (int i = 0; i < this.gameObject.transform.childCount; i++)
        {
            GameObject g = transform.GetChild(i).gameObject;
            // The first k children in hierarchy order are shown with the material and the rest are
            // hidden; each shown child needs an Image component.
            if (a < k)
            {
                g.SetActive(true);
                g.GetComponent<Image>().material = mat;
                a++;
            }
            else
            {
                g.SetActive(false);
            }
        }

    }
}
