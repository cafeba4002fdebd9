/*
 * Holds three per-object flags in the Inspector; this class contains no logic.
 */
using UnityEngine;

public class GameDependentSwitcher : MonoBehaviour
{
    public bool ActiveInZD1;
    public bool ActiveInZD2;
    public bool EditorOnlyFlag;
}
