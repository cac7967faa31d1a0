/*
 * Reports whether a main-camera ray through a screen point crosses the target's collider, even
 * behind other colliders.
 */
using UnityEngine;

public class staticRay 
{
    public static bool isHit(GameObject target, Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);

        RaycastHit[] hit = Physics.RaycastAll(ray);

        foreach (RaycastHit item in hit)
        {
            if (item.transform.gameObject == target)
            {
                return true;
            }
        }

        return false;
    }
}
