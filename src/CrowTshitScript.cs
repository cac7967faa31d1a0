/*
 * Lets touches scale and spin this object: a two-finger pinch resizes it, never to or below its
 * starting scale, and a one-finger horizontal drag rotates it about its local y axis. Public
 * handlers switch the UI panel between its open and close animations and restore scale, rotation,
 * toggles and certain child objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrowTshitScript : MonoBehaviour {
	/// <summary>
	/// 手指 
	/// </summary>
	private Touch mTouch;
	/// <summary>
	/// 射线 
	/// </summary>
	private Ray ray;
	private RaycastHit hit;
	private Transform pickedObject;
	private Vector3 lastPlanePoint;
	private Touch oldTouch1;
	private Touch oldTouch2;
	private Vector3 originalScale;
	private bool isAnim;
	/// <summary>
	/// 场景UI 
	/// </summary>
	public GameObject mUI;
	public GameObject mAll;
  
	void Start () {
		// Baseline for the pinch's lower limit and for Reset.
		originalScale = transform.localScale;
		
		mUI.GetComponentInChildren<CanvasScaler>().matchWidthOrHeight = 0.9f;
		mUI.transform.GetChild(0).GetChild(0).transform.localScale = new Vector3(1.4f,1.4f,1.4f);
	}

	void Update () {
		ScaleOBJ();
		RotateOBJ();
	}

	void ScaleOBJ(){
		if (Input.touchCount == 2){
			Touch touch = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);
			// On the frame the second finger lands, only the starting positions are stored, and
			// later frames compare against them.
			if (touch2.phase == TouchPhase.Began) {
				oldTouch2 = touch2;
				oldTouch1 = touch;
				return;
      }
			//计算老的两点距离和新的两点间距离，变大要放大模型，变小要缩放模型
			float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
			float newDistance = Vector2.Distance(touch.position, touch2.position);

			//两个距离之差，为正表示放大手势， 为负表示缩小手势
			float offset = newDistance - oldDistance;

			//放大因子， 一个像素按 0.01倍来算(100可调整)
			float scaleFactor = offset / 100f;
			Vector3 localScale = transform.localScale;
			Vector3 scale = new Vector3(localScale.x + scaleFactor,
              localScale.y + scaleFactor,
									localScale.z + scaleFactor);

			//新尺寸大于初始尺寸时才进行缩放
			if (scale.x > originalScale.x)
      {
          // Only x is compared with the start, and all axes change by the same amount; fingers
          // moving from 200 to 250 px apart add 0.5 to each axis, and a pinch that would bring x
          // to or below the original leaves the scale as it is.
          transform.localScale = scale;
      }

			//记住最新的触摸点，下次使用
			oldTouch1 = touch;
			oldTouch2 = touch2;
	}
}
	void RotateOBJ(){
		// Rotation needs exactly one touch, so a pinch doesn't also spin the object; each pixel of
		// horizontal drag turns it one degree, with rightward drags turning negatively.
		if (Input.touchCount == 1){
			Touch mTouch = Input.GetTouch(0);
			Vector2 touchDeltaPosition = mTouch.deltaPosition;
			transform.Rotate(0, -touchDeltaPosition.x, 0, Space.Self);
		}  
	}

	public void Back(){
		// isAnim records which of the two clips was played last, and each call plays the other.
		if (!isAnim) {
			mUI.GetComponent<Animator>().Play("CTUIclose");
			isAnim = true;
		} else {
			mUI.GetComponent<Animator>().Play("CTUI");
			isAnim = false;
		}
	}

	public void Reset(){
		// Every UI toggle is switched on, then the first one found is switched off; changing isOn
		// fires each toggle's listeners.
		Toggle[] toggles = mUI.GetComponentsInChildren<Toggle>();
		foreach (Toggle one in toggles)
			{
				one.isOn = true;
			}
		mUI.GetComponentInChildren<Toggle>().isOn = false;
		transform.localScale = originalScale;
		transform.localRotation = Quaternion.identity;
		// Children are reached by index, so the hierarchy order of this object and mAll must stay
		// as it is.
		transform.GetChild(1).gameObject.SetActive(false);
		mAll.transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
		mAll.transform.GetChild(3).gameObject.SetActive(true);
	}
}
