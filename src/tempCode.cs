/*
 * Replaces this object's first child with a new newWolf instance named all_wolf at this transform.
 */
using UnityEngine;

public class tempCode : MonoBehaviour {

    public GameObject newWolf;
	public void restart()
    {
        Destroy(transform.GetChild(0).gameObject);

        GameObject wolf = GameObject.Instantiate(newWolf, transform.position, transform.rotation) as GameObject;
        wolf.name = "all_wolf";
        wolf.transform.parent = transform;
    }
}
