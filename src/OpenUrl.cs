/*
 * Opens the url field through Application.OpenURL when openURL is called.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {

	public string url;

	public void openURL( ){
		Application.OpenURL( url );
	} 
}
