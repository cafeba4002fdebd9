/*
 * Spins the object in world space by Rotate degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

public Vector3 Rotate;

	void Update () {

        transform.Rotate(Rotate * Time.deltaTime, Space.World);
	}
}
