/*
 * Declares a component with no fields or behaviour; adding it does nothing.
 */
using UnityEngine;

public class TurnAllLightsOff : MonoBehaviour
{
}
