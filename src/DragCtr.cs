/*
 * Lets one finger drag whatever collider it first touches across a plane through this object, and
 * two fingers pinch to scale this object. Update casts a ray for each touch from the camera on the
 * first child of the MainCamera-tagged object. It calls Drag on a hit or while something is held,
 * then calls ScaleOBJ every frame. Both share pickedObject, and the pinch clears it so the two
 * gestures do not act at once.
 */
using UnityEngine;

public class DragCtr : MonoBehaviour {

    Touch mTouch;
    Ray ray;
    RaycastHit hit;

    Transform pickedObject = null;
    Vector3 lastPlanePoint;

    Touch oldTouch1;
    Touch oldTouch2;


    /// <summary>
    /// Taken in Start; ScaleOBJ will not shrink this object below half of its x.
    /// </summary>
    Vector3 originalScale;
	// Use this for initialization
	void Start () {
        originalScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                mTouch = touch;
                ray = GameObject.FindGameObjectWithTag("MainCamera").transform.GetChild(0).GetComponent<Camera>().ScreenPointToRay(mTouch.position);
                hit = new RaycastHit();

                // A held pick keeps following the finger after it slides off the collider.
                if (Physics.Raycast(ray, out hit) || pickedObject != null)
                {
                    Drag();
                }
            }
        }

        ScaleOBJ();
}

    public void Drag()
    {

        if(Input.touchCount == 1)
        {
            // The plane passes through this object with its up axis as normal. Moving the pick by
            // the change between successive points on it keeps the grab offset: points (0,0,1)
            // then (0,0,3) move it 2 along z.
            Plane plane = new Plane(transform.up, transform.position);
            float dis = 0;
            plane.Raycast(ray, out dis);
            Vector3 planePoint = ray.GetPoint(dis);
       

            if(mTouch.phase == TouchPhase.Began)
            {
                if(Physics.Raycast(ray, out hit))
                {
                    // Any collider the ray hits is picked, not only this object.
                    pickedObject = hit.transform;
                    lastPlanePoint = planePoint;
                }
                else
                {
                    pickedObject = null;
                }

            }else if(mTouch.phase == TouchPhase.Moved)
            {
                if(pickedObject != null)
                {
                    pickedObject.position += planePoint - lastPlanePoint;

                    lastPlanePoint = planePoint;
                }
            
            }else if(mTouch.phase == TouchPhase.Ended)
            {               
                    pickedObject = null;                           
            }            
        }
    }


    private void ScaleOBJ()
    {
        if (Input.touchCount == 2)
        {
            Touch newTouch1 = Input.GetTouch(0);
            Touch newTouch2 = Input.GetTouch(1);

            // When the second finger lands, the baseline is stored and the one-finger drag ends, so
            // neither the first pinch frame nor the finger left after the pinch can jump.
            if(newTouch2.phase == TouchPhase.Began)
            {
                oldTouch2 = newTouch2;
                oldTouch1 = newTouch1;
                pickedObject = null;
                return;
            }

            //Distance
            float oldDis = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            float newDis = Vector2.Distance(newTouch1.position, newTouch2.position);

            //Scale Factor
            float changeDis = newDis - oldDis;
            // Each pixel of change in finger spread adds 0.01 to every axis. Fingers going from
            // 300 to 350 px apart add 0.5, so scale 1 becomes 1.5.
            float scale = changeDis / 100;
            
            //Current scale
            Vector3 vec = transform.localScale;

            Vector3 nvec = new Vector3(vec.x + scale, vec.y + scale, vec.z + scale);
            
            //当当前物体的大小大于最小规定时 方才缩小
            if (nvec.x > originalScale.x * 0.5)
            {
                // Only x is checked against the limit, and growth has no upper bound.
                transform.localScale = nvec;
            }

            // Stored every frame so the next frame scales by that frame's change only.
            oldTouch1 = newTouch1;
            oldTouch2 = newTouch2;
        }
    }

}
