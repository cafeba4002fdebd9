/*
 * Resizes its RectTransform to size multiplied by the number of active children, on enable and on
 * demand; three active rows with size (0, 50) give (0, 150).
 */
using UnityEngine;

public class UpdatePanelSize : MonoBehaviour {

	public Vector2 size;
	RectTransform rect;

	void OnEnable()
	{
		rect = GetComponent<RectTransform>();
		SetTransform();
	}

	public void SetTransform(){
		int count = 0;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf){
				count++;
			}
		}
		rect.sizeDelta = size*(count);
	}

}
