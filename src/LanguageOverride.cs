/*
 * Stores a language choice in the Inspector; Start does nothing.
 */
using UnityEngine;

public class LanguageOverride : MonoBehaviour 
{
    public enum Language
    { 
        English, Russian, Portuguese
    }

    public Language CurrentLanguage;

    void Start() { }
}
