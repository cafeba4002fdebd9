/*
 * Shows a loading message and then quits the application.
 */
using UnityEngine;

public class Exit : MonoBehaviour 
{
    public void ApplicationExit()
    {
        PlayServices.GetInstance().ShowLoader("Loading...");
        Application.Quit();
    }
}
