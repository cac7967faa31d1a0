/*
 * Shows one of the face objects at a time from UI buttons and toggles a menu with a scale
 * animation. Start needs objects named head0 to headN-1 for N faces, plus menu and root. Each head
 * button calls onFaceChange with its index, and root restarts doscale.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class hat : MonoBehaviour {

    public GameObject[] face;
    public GameObject curFace;

    private Button[] btn;
    private GameObject menu;
    private Button root;
    private bool isMenuOpen = false;

	// Use this for initialization
	void Start () {

        int length = face.Length;
        btn = new Button[length];

        for (int i = 0; i < length; i++)
        {
            Debug.Log("head" + i);
            btn[i] = GameObject.Find("head" + i).GetComponent<Button>();

            // A per-iteration copy, so each listener keeps its own index rather than the loop's
            // final value.
            int index = i;

            btn[i].onClick.AddListener(() =>
            {
                onFaceChange(index);
            });
        }

        menu = GameObject.Find("menu");

        menu.transform.localScale = Vector3.zero;


        root = GameObject.Find("root").GetComponent<Button>();

        root.onClick.AddListener(()=> {
            rootClick();
        });
	}

    public void onFaceChange(int index)
    {
        Debug.Log(index);
        if(curFace)
        {
            curFace.SetActive(false);
        }

        if(face.Length > index)
        {
            face[index].SetActive(true);
            curFace = face[index];
        }
    }

    public void rootClick()
    {
        isMenuOpen = !isMenuOpen;


        

        // Stops a half-finished animation so a quick second click reverses from the current scale.
        StopAllCoroutines();

        StartCoroutine(doscale(isMenuOpen));
    }

    IEnumerator doscale(bool b)
    {
        float scale = b ? 1 : 0;
        int sign = b ? 1 : -1;

        if (menu)
        {
            while(menu.transform.localScale.x <= 1 && menu.transform.localScale.x >= 0)
            {
                // At 8 per second a full open or close takes about 1/8 s. Once x leaves 0..1 the
                // loop ends and the scale is snapped to 0 or 1.
                menu.transform.localScale += Vector3.one * Time.deltaTime * sign * 8;

                yield return null;
            }

            menu.transform.localScale = Vector3.one * scale;

         

        }
    }
}
