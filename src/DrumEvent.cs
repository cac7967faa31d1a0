/*
 * Drives a drum scene: clicks in the Windows editor, or touch presses elsewhere, that hit an
 * object named digu, jungu or banzou play the matching clip and show that drum's effect, and every
 * hit also spawns a generic effect at the hit point. ActiveDrum reveals the drum and starts a loop
 * that, while the performance animation plays, spawns hand effects every 0.2 s and, after its
 * first second, cycles the drum effects. Effects sit under a shared parent and are destroyed after
 * a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrumEvent : MonoBehaviour {
	/// <summary>
	/// 打鼓 
	/// </summary>
	public GameObject Drum;
	public GameObject button;
	public Animation an;
	/// <summary>
	/// 表演时播放的声音 
	/// </summary>
	public AudioSource sound;

	public GameObject fx_MouseHit;
	GameObject[] mouseHit;
	public GameObject fx_nomalHit;

	Transform father;

	public Transform lefhand;
	public Transform righand;

	public AudioClip[] clips;

	Camera cam;

	void Start () {
		father = new GameObject ("--father--").transform;

		cam = GameObject.Find ("Camera").GetComponent<Camera> ();

		// Indexes 0, 1 and 2 hold the children named digu, jungu and banzou, matching the clip
		// order; Find returns null for a missing name, and reading gameObject from it then throws.
		mouseHit = new GameObject[fx_MouseHit.transform.childCount];
		mouseHit[0] = fx_MouseHit.transform.Find ("digu").gameObject;
		mouseHit[1] = fx_MouseHit.transform.Find ("jungu").gameObject;
		mouseHit[2] = fx_MouseHit.transform.Find ("banzou").gameObject;
	}

	void Update () {
		if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetMouseButtonDown (0)) {
			RaycastHit hit;
			if (Physics.Raycast (cam.ScreenPointToRay (Input.mousePosition), out hit)) {
				GameObject go = null;
				// The switch keys on object names, and any other hit gets only the generic effect.
				switch (hit.transform.name) {
				case "digu":
					PlaySound (0);
					go = mouseHit [0];
					break;
				case "jungu":
					PlaySound (1);
					go = mouseHit [1];
					break;
				case "banzou":
					PlaySound (2);
					go = mouseHit [2];
					break;
				}
				if (go != null) {
					// The drum effect uses its template's own position and rotation, not the hit
					// point.
					CreateFX (go, go.transform.position, rotation: go.transform.rotation);
				}
				CreateFX (fx_nomalHit, hit.point);

				//防止点击活动影响动画
				if (an.isPlaying) {
					// Sets the start clip's playback time to its full length, that is, to its end.
					an ["start"].time = an ["start"].length;
				}
			}
		} else if (Input.touchCount > 0) {
			foreach (var item in Input.touches) {
				RaycastHit hit;
				// Only touches in their Began phase count, so a held finger triggers once, while
				// several fingers can hit several drums in one frame.
				if(item.phase == TouchPhase.Began) {
					if (Physics.Raycast (cam.ScreenPointToRay (item.position), out hit)) {
						GameObject go = null;
						switch (hit.transform.name) {
						case "digu":
							PlaySound (0);
							go = mouseHit [0];
							break;
						case "jungu":
							PlaySound (1);
							go = mouseHit [1];
							break;
						case "banzou":
							PlaySound (2);
							go = mouseHit [2];
							break;
						}
						if (go != null) {
							CreateFX (go, go.transform.position, rotation: go.transform.rotation);
						}
						CreateFX (fx_nomalHit, hit.point);
					}
				} else {
					continue;
				}
			}

			//防止点击活动影响动画
			if (an.isPlaying) {
				an ["start"].time = an ["start"].length;
			}
		}
	}

	void PlaySound(int index, float time = 1) {
		StartCoroutine (_Sound (index, time));
	}

	IEnumerator _Sound(int index, float time) {
		// Each sound gets its own AudioSource, removed after time seconds (1 by default) whether
		// or not the clip has finished.
		AudioSource source = gameObject.AddComponent<AudioSource> ();
		source.clip = clips [index];
		source.Play ();
		yield return new WaitForSeconds (time);
		if (source != null) {
			Destroy (source);
		}
	}

	/// <summary>
	/// 定时出现打鼓 
	/// </summary>
	public void ActiveDrum() {
		// The button is hidden here, so later calls do nothing unless it is shown again.
		if (button.activeSelf) {
			Drum.SetActive (true);
			button.SetActive (false);
			StartCoroutine (_Create ());
		}
	}

	IEnumerator _Create() {
		int i = 0;
		// Marks when the animation started playing and is refreshed on every frame it is idle.
		float time = Time.time;

		while (true) {
			if (an.isPlaying) {
				CreateFX (fx_nomalHit, lefhand.position);
				CreateFX (fx_nomalHit, righand.position);
				// Drum effects join only after more than a second of playback, while i cycles 0,
				// 1, 2, 0 once per 0.2 s batch even before then.
				if (Time.time - time > 1) {
					GameObject go = mouseHit [i];
					CreateFX (go, go.transform.position, rotation: go.transform.rotation);
				}
				i++;
				i = i > 2 ? 0 : i;
				yield return new WaitForSeconds (0.2f);
			} else {
				time = Time.time;
			}

			// Yields every pass, so the loop never spins within one frame while the animation is
			// stopped.
			yield return null;
		}
	}

	/// <summary>
	/// Starts the start clip and the performance sound together, and that playback is what makes
	/// the _Create loop spawn effects.
	/// </summary>
	public void Transfer() {
		an.enabled = true;
		an.Play("start");
		sound.enabled = true;
		sound.Play();
	}

	public void CreateFX(GameObject pre, Vector3 pos, float time = 1f, Quaternion rotation = new Quaternion()) {
		StartCoroutine(_CreateFX(pre, pos, time, rotation));
	}

	IEnumerator _CreateFX(GameObject pre, Vector3 pos, float time, Quaternion rotation) {
		// Without a rotation (the all-zero default) the effect faces up.
		GameObject go = Instantiate(pre, pos, rotation.Equals(new Quaternion()) ? Quaternion.LookRotation(Vector3.up) : rotation);
		go.transform.SetParent(father);
		yield return new WaitForSeconds(time);
		Destroy(go);
	}

	void OnDisEnable() {
		StopAllCoroutines ();
		if (father != null) {
			Destroy (father.gameObject);
		}
	}

	void OnDestroy() {
		// Stops pending coroutines and destroys the shared parent along with any effects still
		// under it.
		StopAllCoroutines ();
		if (father != null) {
			Destroy (father.gameObject);
		}
	}
}
