/*
 * Serves axis values by name. When DisableKeyboardInput is set they come from static fields
 * written elsewhere, otherwise from Unity's Input axes. A query returns 0 while Time.timeScale is
 * about zero, while EnableInput is false, or for an unknown name. Each answered query also sets
 * TouchInput to record which source was used, and the mouse axes always read the fields.
 */
using UnityEngine;

public static class InputAxisWrapper
{
    public static bool EnableInput = true;
    public static bool DisableKeyboardInput = true;
    
    public static bool TouchInput;
    public static float Horizontal;
    public static float Vertical;
    public static bool RightTouch;
    public static float MouseX;
    public static float MouseY;
    public static bool LeftTouch;

    public static float GetAxis(string AxisName)
    {
        // Comparing with Epsilon treats a timeScale of 0 as paused without relying on exact float
        // equality.
        if (Time.timeScale > Mathf.Epsilon)
            switch (AxisName)
            {
                case "Horizontal": return GetHorizontal();
                case "Vertical": return GetVertical();
                case "Mouse X": return GetMouseX();
                case "Mouse Y": return GetMouseY();
            }
        return 0;
    }

    static float GetHorizontal()
    {
        if (!EnableInput)
            return 0;

        if (DisableKeyboardInput)
        {
            TouchInput = true;
            return Horizontal;
        }
        else
        {
            TouchInput = false;
            return Input.GetAxis("Horizontal");
        }
    }

    static float GetVertical()
    {
        if (!EnableInput)
            return 0;

        if (DisableKeyboardInput)
        {
            TouchInput = true;
            return Vertical;
        }
        else
        {
            TouchInput = false;
            return Input.GetAxis("Vertical");
        }
    }

    static float GetMouseX()
    {
        if (!EnableInput)
            return 0;

        // The mouse axes never fall back to Input.GetAxis, so TouchInput becomes true here even
        // when keyboard input is on.
        TouchInput = true;
        return MouseX;
    }

    static float GetMouseY()
    {
        if (!EnableInput)
            return 0;

        TouchInput = true;
        return MouseY;
    }
}
