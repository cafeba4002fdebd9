// Stand-in for the localization plugin (I2.Loc): a term table and the Localize component on a Text.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguageCode = "en";
        // The current language's translations by term; none ship, so every term shows as it is.
        public static readonly Dictionary<string, string> Terms = new Dictionary<string, string>();

        public static bool TryGetTermTranslation(string term, out string translation)
        {
            translation = null;
            return term != null && Terms.TryGetValue(term, out translation);
        }

        public static string GetTermTranslation(string term)
        {
            string translation;
            return TryGetTermTranslation(term, out translation) ? translation : null;
        }
    }

    // Shows its term's translation, or the term itself, in the Text of its object (the secondary term, a font, is ignored).
    public class Localize : MonoBehaviour
    {
        public string mTerm = "";

        public string Term { get { return mTerm; } set { SetTerm(value); } }

        void OnEnable() { OnLocalize(); }
        public void SetTerm(string primary) { SetTerm(primary, null); }

        public void SetTerm(string primary, string secondary)
        {
            if (primary != null) mTerm = primary;
            OnLocalize();
        }

        public void OnLocalize()
        {
            Text text = GetComponent<Text>();
            string translation;
            if (text != null && !string.IsNullOrEmpty(mTerm)) text.text = LocalizationManager.TryGetTermTranslation(mTerm, out translation) ? translation : mTerm;
        }
    }
}
