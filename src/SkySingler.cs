/*
 * Keeps a static instance that switches the active mset sky. ChangeSky hides the previously shown
 * sky, shows the chosen one and blends the SkyManager's global sky to it. Pressing C cycles
 * through indices 0–6, so the array needs seven entries.
 */
using UnityEngine;
using mset;

public class SkySingler : MonoBehaviour {
	private static SkySingler _instance;
	public static SkySingler instance
	{
		get{
			return _instance;
		}
	}

	[SerializeField]
	private Sky[] mset_skyArr;

	private mset.SkyManager manager;

	int testIndex = 0;

	/// <summary>
	/// -1 means no sky shown yet, so the first change hides nothing.
	/// </summary>
	private int bef_skyIndex = -1;

	void Awake () {
		_instance = this;
	}

	void Start()
	{
		manager = mset.SkyManager.Get();
		if ( !manager )
		{
			Debug.LogError( "Failed to find SkyManager in scene. You'll probably want one of those" );
		}
	}

	void Update () {
		if ( Input.GetKeyDown( KeyCode.C ) )
		{
			ChangeSky( testIndex );
			++testIndex;
			if ( testIndex >= 7 )
				testIndex = 0;
		}

	}


	public void ChangeSky( int index )
	{
		if (mset_skyArr[index] != null) {

			if (bef_skyIndex != -1)
				mset_skyArr[bef_skyIndex].gameObject.SetActive (false);

			mset_skyArr[index].gameObject.SetActive(true);

			manager.BlendToGlobalSky( mset_skyArr[index] );
			bef_skyIndex = index;
		}
	}
}
