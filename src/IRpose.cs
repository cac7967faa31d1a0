/*
 * Steps the assigned Animator through four poses on successive calls, playing a sound each time,
 * and shows this object's third child eight seconds after start, after resizing and moving its
 * second child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 模型姿势交互
/// 播放动作，切换动作
/// </summary>
public class IRpose : MonoBehaviour {
	private bool mBool;
	private int i = 0;
	public Animator mIron;

	void Start () {
		transform.GetChild(2).gameObject.SetActive(false);
	    StartCoroutine(ShowUI());
		Transform target = transform.GetChild(1);
		target.localScale = new Vector3(14,14,14);
		target.localPosition = new Vector3(0,0,-3);
	}
	
	IEnumerator ShowUI () {
	    yield return new WaitForSeconds(8);
	    transform.GetChild(2).gameObject.SetActive(true);
	}


	/// <summary>
	/// Each call sets Pose to i+1 and plays the first grandchild's AudioSource; i then wraps,
	/// giving Pose 1, 2, 3, 4, 1 and so on.
	/// </summary>
	public void IRtrans () {
		switch (i)
		{
			case 0:
				print("pose");
				mIron.SetInteger("Pose",1);
				transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().Play();
				break;
			case 1:
				mIron.SetInteger("Pose",2);
				transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().Play();
				break;
			case 2:
				mIron.SetInteger("Pose",3);
				transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().Play();
				break;
			case 3:
				mIron.SetInteger("Pose",4);
				transform.GetChild(0).GetChild(0).GetComponent<AudioSource>().Play();
				break;
		}
		i++;
		Debug.Log (i);
		if (i >= 4) { 
			i = 0;
		}
	}
}
