// Stand-in for the standard image effects (UnityStandardAssets.ImageEffects) and the Arabic text fixer (ArabicSupport): nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }
}

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        /// <summary>Right-to-left shaping is not done here: the text comes back as it is.</summary>
        public static string Fix(string text)
        {
            return text;
        }
    }
}
