/*
 * Shows an arrow and turns this object toward ObjectiveManager.Target each frame, hiding the arrow
 * when no target is set.
 */
using UnityEngine;

public class Navigator : MonoBehaviour 
{
    public GameObject Arrow;

    [Range(1, 10)]
    public float speed;

    void Update()
    {
        if(ObjectiveManager.Target == null)
        {
            if (Arrow.activeSelf)
                Arrow.SetActive(false);
        }
        else 
        {
            if (!Arrow.activeSelf)
                Arrow.SetActive(true);

            Quaternion lookRotation = Quaternion.LookRotation(ObjectiveManager.Target.position - transform.position);
            // The slerp factor is speed times frame time. For example, at speed 5 and 60 fps it is
            // about 0.083, so each frame covers about 8% of the remaining angle.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, speed * Time.deltaTime);
        }
    }
}
