using UnityEngine;
using UnityEngine.UI;

public class text : MonoBehaviour {

    
    public Sprite[] sp;
    
	// Use this for initialization
	void Start () {

        // Five empty slots only when none were assigned in the editor.
        if (sp == null || sp.Length == 0)
            sp = new Sprite[5];
       
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void changeLevel()
    {
        // Loads the scene at build index 1.
        Application.LoadLevel(1);
    }
}
