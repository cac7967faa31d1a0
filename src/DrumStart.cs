/*
 * Calls ActiveDrum on the linked DrumEvent 4.5 seconds after start.
 */
using UnityEngine;

public class DrumStart : MonoBehaviour {
	public DrumEvent e;
	
	void Start () {
		Invoke ("Active", 4.5f);
	}
	
	void Active () {
		e.ActiveDrum ();
	}
}
