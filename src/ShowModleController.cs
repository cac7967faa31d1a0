/*
 * Lets the user rotate, pinch-scale and drag a displayed model by touch, and uses DOTween to
 * animate it between its recorded start pose and a centred camera view. Two flags choose which
 * gesture set Update runs each frame: image-target control starts on and screen control starts
 * off. MoveModleToCameraCenterView and MoveModleToStartPos swap these flags, turning one off at
 * once and the other on only when the move tween completes. GloabalDataManager._modeShowType
 * selects Dweb behaviour, where rotation and drag act on the first child captured in Awake, and
 * ShowTypeForDweb leaves that mode after centring.
 */
using DG.Tweening;
using UnityEngine;

public class ShowModleController : MonoBehaviour
{
    #region 变量

    /// <summary>
    /// 滑动点一
    /// </summary>
    private Touch oldTouch1;

    /// <summary>
    /// 滑动点二
    /// </summary>
    private Touch oldTouch2;

    /// <summary>
    /// 屏幕交互监听变量
    /// </summary>
    private bool isControllOnScreen = false;

    /// <summary>
    /// 模型移动到指定方位
    /// </summary>
    private Vector3 moveToV3 = new Vector3(0, -150, 0);

    /// <summary>
    /// 模型旋转
    /// </summary>
    private Vector3 _roation = new Vector3(-1, -1, -1);

    /// <summary>
    /// 控制img交互标志
    /// </summary>
    private bool isControllOnImg = true;

    /// <summary>
    /// 初始父物体欧拉
    /// </summary>
    public Vector3 start_eulerAngle;

    /// <summary>
    /// 初始父物体位置
    /// </summary>
    public Vector3 start_postion;

    /// <summary>
    /// 初始父物体大小
    /// </summary>
    public Vector3 start_scale;

    /// <summary>
    /// 变化系数
    /// </summary>
    public float show_Z_Axis_offset;

    /// <summary>
    /// 动画控制
    /// </summary>
    private Animator _animator;

    /// <summary>
    /// 子物体控件
    /// </summary>
    private Transform controllTrans;

    //禁止正在进行的动作
    private bool isCanDragAction;

    //为了测试用了这个
    private int ani_index;

    /// <summary>
    /// Selects the local axis for one-finger rotation outside Dweb mode; only AxisY and AxisZ are
    /// handled.
    /// </summary>
    public ModleRotationAxis _rotationAxis = ModleRotationAxis.AxisY;

    #endregion

    #region Unity & 监听事件

    /// <summary>
    /// Records the pose that MoveModleToStartPos returns to; controllTrans is captured only in Dweb
    /// mode, and the Dweb branches below rotate and drag it.
    /// </summary>
    private void Awake()
    {
        start_postion = transform.position;
        start_eulerAngle = transform.eulerAngles;
        start_scale = transform.localScale;
        if (GloabalDataManager._modeShowType == MelroliaEmnu.ModelShowType.Dweb)
        {
            controllTrans = transform.GetChild(0);//锁定第一个的chlid
        }
        
    }

    private void Update()
    {
        // Both flags are false while a move tween runs, so no gesture applies during the
        // animation.
        if (isControllOnScreen)
        {
            FingerControllOnScreen();
        }

        if (isControllOnImg)
        {
            FingerControllOnImgTarget();
        }
    }

    #region 屏幕点击交互事件区域

    /// <summary>
    /// 屏幕控制模型交互
    /// </summary>
    private void FingerControllOnScreen()
    {
        if (Input.touchCount > 0)
        {
            HorizontalRotateModel();
            VerticalRotateModel();
            ScalingModel();
            DragModel();
        }
    }

    /// <summary>
    /// 底图控制模型交互
    /// </summary>
    private void FingerControllOnImgTarget()
    {

        // Image-target control has no vertical rotation and drags only in Dweb mode.
        HorizontalRotateModel();

        ScalingModel();
        if (GloabalDataManager._modeShowType == MelroliaEmnu.ModelShowType.Dweb)
        {
            DragModel();
        }

    }
    /// <summary>
    /// 横向旋转
    /// </summary>
    private void HorizontalRotateModel()
    {
        if (Input.touchCount == 1)
        {

            // The Mouse X/Y axes only decide the swipe direction; the rotation amount comes from
            // the touch delta.
            var _x = Input.GetAxis("Mouse X");
            var _y = Input.GetAxis("Mouse Y");
            //转动模型前后轴(仅当横向转动大于竖直滑动才转动)
            if (Mathf.Abs(_x) >= Mathf.Abs(_y))
            {
                var touch = Input.GetTouch(0);
                var _delPos = touch.deltaPosition;
                if (GloabalDataManager._modeShowType == MelroliaEmnu.ModelShowType.Dweb)
                {
                    // The turn is 0.65 degrees per pixel, negated, so a 10 px swipe to the right
                    // turns the child -6.5 degrees about its own Y axis.
                    controllTrans.Rotate(0, -_delPos.x * 0.65f, 0, Space.Self);
                }
                else
                {
                    // The two checks are exclusive values, so at most one rotation applies.
                    if (_rotationAxis == ModleRotationAxis.AxisY)
                    {
                        transform.Rotate(0, -_delPos.x * 0.65f, 0, Space.Self);
                    }
                    if (_rotationAxis==ModleRotationAxis.AxisZ)
                    {
                        transform.Rotate(0, 0,-_delPos.x * 0.65f, Space.Self);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 纵向旋转
    /// </summary>
    private void VerticalRotateModel()
    {
        if (Input.touchCount == 1)
        {

            var _x = Input.GetAxis("Mouse X");
            var _y = Input.GetAxis("Mouse Y");

            //转动模型左右轴(只有垂直滑动大于横向滑动才转动)
            if (Mathf.Abs(_x) < Mathf.Abs(_y) && Mathf.Abs(_x - _y) > 0.5f)
            {
                var touch = Input.GetTouch(0);
                var _delPos = touch.deltaPosition;

                // The rotation is about world X at 0.15 degrees per pixel, so a 20 px upward delta
                // gives 3 degrees.
                transform.Rotate(_delPos.y * 0.15f, 0, 0, Space.World);
            }
        }
    }

    /// <summary>
    /// 缩放模型
    /// </summary>
    private void ScalingModel()
    {
        //用中间点作为基准点，进行缩放处理
        //两点触控
        if (Input.touchCount > 1)
        {
            var touch1 = Input.GetTouch(0);
            var touch2 = Input.GetTouch(1);

            //初始化二指滑动
            if (touch2.phase == TouchPhase.Began)
            {
                // A newly placed second finger only sets the baseline and skips scaling for that
                // frame, so the first comparison uses real positions.
                oldTouch2 = touch2;
                oldTouch1 = touch1;
                return;
            }

            #region 比对前后两次距离，新距离大于旧距离为放大，小于为缩小

            var oldTouchToDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            var newTouchToDistance = Vector2.Distance(touch1.position, touch2.position);

            // The distance change divided by 280 is added to every axis; fingers moving from 200
            // to 340 px apart add 0.5 to each component.
            var offDistance = newTouchToDistance - oldTouchToDistance;
            var scale = offDistance / 280;

            var localScale = transform.localScale;
            var newScale = new Vector3(localScale.x + scale, localScale.y + scale, localScale.z + scale);

            #endregion
            //不能小于规定大小
            if (GloabalDataManager._modeShowType == MelroliaEmnu.ModelShowType.Dweb)
            {
                // Only x is checked against the floor: a step reaching 0.3 or below (0.85 outside
                // Dweb) is dropped, and growth has no upper limit.
                if (newScale.x > 0.3f)
                {
                    transform.localScale = newScale;
                }
            }
            else
            {
                if (newScale.x > 0.85f)
                {
                    transform.localScale = newScale;
                }
            }


            //记录上一次的触摸点
            oldTouch1 = touch1;
            // The baseline updates even when a step was rejected, so the next frame measures only
            // new movement.
            oldTouch2 = touch2;
        }

    }

    /// <summary>
    /// 平行移动模型
    /// </summary>
    private void DragModel()
    {
        //当手指为两指时
        if (Input.touchCount == 2)
        {
            // This runs in the same frames as ScalingModel, so a two-finger move can both scale
            // and translate.
            var finger_1_phase = Input.GetTouch(0).phase;
            var finger_2_phase = Input.GetTouch(1).phase;
            if ((finger_1_phase == TouchPhase.Moved) && (finger_2_phase == TouchPhase.Moved))
            {
                var _dis = 0f;
                // Each pass reads the same frame's deltas, so _dis is 20 times the gap between the
                // two finger deltas; _dis * 0.2 < 7 holds when that gap is under 1.75 px, meaning
                // the fingers move nearly in parallel.
                for (var i = 0; i < 20; i++)
                {
                    var _d1_Dpos = Input.GetTouch(0).deltaPosition;
                    var _d2_Dpos = Input.GetTouch(1).deltaPosition;
                    _dis += Vector2.Distance(_d1_Dpos, _d2_Dpos);
                }


                /*计算双指移动路程的均值，小于某个值则认为是双指平移操作
                  旨在过滤双指缩放
             * 如果小于这个值认为是双指平移操作*/
                if (_dis * 0.2f < 7)
                {
                    Debug.LogFormat("*******************************");

                    var touch = Input.GetTouch(0);
                    var _delPos = touch.deltaPosition;
                    if (GloabalDataManager._modeShowType == MelroliaEmnu.ModelShowType.Dweb)
                    {
                        // In Dweb mode the child pans in world X/Y with the axes swapped and a
                        // factor of 0.5; otherwise the model moves on world X and Z at 0.1 per
                        // pixel.
                        controllTrans.Translate(-_delPos.y * 0.5f, _delPos.x * 0.5f, 0, Space.World);
                    }
                    else
                    {
                        transform.Translate(_delPos.x * 0.1f, 0, _delPos.y * 0.1f, Space.World);
                    }
                }
            }

        }
    }
    #endregion
    #region 其他
    /// <summary>
    /// 切换图片模式的时候调用
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="_roation"></param>
    public void SetModleToCenterTran(Vector3 pos, Vector3 _roation)
    {
        // A rotation of (-1,-1,-1) is the value MoveModleToCameraCenterView treats as none given,
        // and SetDwebMoveToV3 may replace the position when the move starts.
        this.moveToV3 = pos;
        this._roation = _roation;
    }
    /// <summary>
    /// web识别图片之后 
    /// </summary>
    public void ShowTypeForDweb()
    {
        // Acts only in Dweb mode and then switches the mode, so a second call does nothing and
        // later gestures take the non-Dweb paths.
        if (GloabalDataManager._modeShowType == MelroliaEmnu.ModelShowType.Dweb)
        {
            MoveModleToCameraCenterView();
            if (VuforiaController.Instance != null)
            {
                VuforiaController.Instance.LoseTargetSetArCamera();
            }
            GloabalDataManager._modeShowType = MelroliaEmnu.ModelShowType.IdentificationDisplay;
        }
    }
    /// <summary>
    /// 使模型锁定在摄像头中心
    /// </summary>
    public void MoveModleToCameraCenterView()
    {
        if (VuforiaController.Instance != null)
        {
            VuforiaController.Instance.LostImgTarget();
        }
        Debug.LogFormat("***********************************  camera start pos");
        // Image control stops immediately, and screen control turns on only when the 0.75 s move
        // completes, not the 0.6 s rotation.
        isControllOnImg = false;
        SetDwebMoveToV3();
        // The other move's tweens stop, so their OnComplete does not switch the control mode back.
        transform.DOKill();
        Tween tween;
        // Without a given rotation, the model tilts to 90 degrees on X and keeps its start Y and
        // Z.
        if (_roation != new Vector3(-1, -1, -1))
        {
            tween = transform.DOMove(moveToV3, .75f);
            transform.DORotate(_roation, .6f);
        }
        else
        {
            tween = transform.DOMove(moveToV3, .75f);
            transform.DORotate(new Vector3(90, start_eulerAngle.y, start_eulerAngle.z), .6f);
        }
        // SetUpdate(true) makes the move use unscaled time, so it still finishes when the time
        // scale is zero.
        tween.SetUpdate(true).SetEase(Ease.OutCirc);
        tween.OnComplete(() =>
        {
            isControllOnScreen = true;
        });
    }
    /// <summary>
    /// 回退模型到初始状态
    /// </summary>
    public void MoveModleToStartPos()
    {
        // Nothing happens when the model is already at the start position, and the flags are left
        // unchanged in that case; scale snaps back at once while position and rotation tween.
        if (start_postion != transform.position)
        {
            isControllOnScreen = false;
            transform.DOKill();
            Tween tween = transform.DOMove(start_postion, .75f);
            transform.DORotate(start_eulerAngle, .6f);
            transform.localScale = start_scale;
            tween.SetUpdate(true).SetEase(Ease.OutCirc);
            tween.OnComplete(() =>
            {
                isControllOnImg = true;
            });
        }
    }
    #endregion

    #endregion

    #region 骨骼动画

    /// <summary>
    /// 测试动画测试
    /// </summary>
    private void TestAnimation()
    {
        // Successive calls alternate between indexes 0 and 1.
        if (ani_index >= 2)
        {
            ani_index = 0;
        }
        this.PlayAction(ani_index);
        ani_index++;
    }

    /// <summary>
    /// 注册动画机
    /// </summary>
    public void RegistAnimator(RuntimeAnimatorController runAnimator)
    {
        // GetComponentInChildren also searches this object itself, and the -36 offset is the
        // centred Z that SetDwebMoveToV3 later uses.
        _animator = this.transform.GetComponentInChildren<Animator>();
        if (_animator != null)
        {
            _animator.runtimeAnimatorController = runAnimator;
            show_Z_Axis_offset = -36;
        }
    }
    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="action_index"></param>
    public void PlayAction(int action_index)
    {
        // Sets the Idle trigger whatever index is passed, and needs RegistAnimator to have found
        // an Animator first.
        _animator.SetTrigger("Idle");
        if (ani_index >= 2)
        {
            ani_index = 0;
        }
    }

    /// <summary>
    /// 设置Dweb动画移动的轴向
    /// </summary>
    private void SetDwebMoveToV3()
    {
        // Applies only when a child named static_4Dweb_item exists; both branches give Z =
        // -|offset|, so -36 and 36 both yield (0, -150, -36).
        if (transform.Find("static_4Dweb_item"))
        {
            Transform webitem = transform.Find("static_4Dweb_item");
            if (show_Z_Axis_offset <= 0f)
            {
                moveToV3 = new Vector3(0, -150, show_Z_Axis_offset);
            }
            else if (show_Z_Axis_offset > 0f)
            {
                moveToV3 = new Vector3(0, -150, -show_Z_Axis_offset);
            }
        }

    }

    #endregion

}
