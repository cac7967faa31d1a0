/*
 * Watches single-finger drags at both ends of the home list's scrollbar every frame. At value 1, a
 * downward drag fills upRefreshView, and releasing at full progress refreshes the home data with a
 * toast. At value 0, an upward drag shows downRefreshObj until release. Both gestures share
 * began_y.
 */
using UnityEngine;
using UnityEngine.UI;


public class RefreshViewer : MonoBehaviour
{
    public enum RefreshType{

        PushDown,
        PushUp
    }

    RefreshType _type;

	public  LoadView upRefreshView;
    [SerializeField] GameObject downRefreshObj;

	private Scrollbar scrollbar;
	private float began_y;
    private float _value;
    // Use this for initialization
    void Start()
    {

		// The scrollbar comes from HomeView.Instance, which must exist when this Start runs.
		this.scrollbar = GarlaLia.HomeView.Instance._scrollbar;
    }

    // Update is called once per frame
    void Update()
    {

        this.PushDownRefreshData();
        this.PushUpRefreshData();
    }

    void PushDownRefreshData()
    {
		if (Input.touchCount < 0)
		{
				return;
		}

		if (scrollbar.value >= 1f && Input.touchCount == 1)
		{

			Touch t = Input.GetTouch (0);
			if (t.phase == TouchPhase.Began) {
				
					this.began_y = t.position.y;
			}
			if (t.phase == TouchPhase.Moved){
				//  下拉
                if (this.began_y - t.position.y> 200f){

					this.upRefreshView.ShowView();
                }

				// Progress is 0 at the touch start and reaches 1 after 500 px down, clamped at
				// both ends; e.g. a start of 1000 and a current position of 750 give 0.5.
				this._value = Mathf.InverseLerp (this.began_y, (this.began_y - 500f), t.position.y);
				this.upRefreshView.LoadingUpdate (this._value);
			}
            

			if(t.phase == TouchPhase.Ended){
				//  下拉
				this.upRefreshView.HideView();
				this.began_y = 0;
				// _value is exactly 1 only if the last move ended 500 px or more below the start,
				// so shorter drags release without refreshing.
				if (this._value == 1f){
                    if (GarlaLia.HomeView.Instance.UpdataDateSuccess())
                    {
                        ToolSingleManager.SendMessageToNativeToast("有更新",10);
                    }else{

                        ToolSingleManager.SendMessageToNativeToast("当前更新", 10);
                    }
					// 背景更新，数据初始化
				   GarlaLia.HomeView.Instance.OnResetData();
				}
                this._value = 0f;
		}
		}



    }

    void PushUpRefreshData()
    {
		if (Input.touchCount < 0)
		{
			return;
		}

		if (scrollbar.value == 0f && Input.touchCount == 1)
		{

			Touch t = Input.GetTouch (0);
			if (t.phase == TouchPhase.Began) {

				this.began_y = t.position.y;
			}
			if (t.phase == TouchPhase.Moved){

				//  上拉
				if (t.position.y - this.began_y > 100f){

					this.DownShowRefreshUI();
				}

			}

			if(t.phase == TouchPhase.Ended){
				this.DownHideRefreshUI();
				this.began_y = 0;

			}
		}
    }

    private void DownShowRefreshUI()
    {

        if (!downRefreshObj.activeSelf)
        {

            downRefreshObj.SetActive(true);
        }
    }

    private void DownHideRefreshUI()
    {

        if (downRefreshObj.activeSelf)
        {

            downRefreshObj.SetActive(false);
        }
    }

}
