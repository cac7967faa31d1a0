/*
 * Runs a throw-and-catch game. The ball alternates between flying to a random screen point, where
 * the player must press near it in time, and flying to a ground spot near a character that jumps
 * and attacks. Update starts each throw through runningBall while starGame is set and no throw
 * runs, and runningBall flips runToScreen when the flight ends. A timely press counts a catch and
 * stops the flight; a screen throw that arrives runs broke, which ends the game and resets the
 * count.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class sport_monkey : MonoBehaviour {

    public Animation animation;

    public Camera cam;

    public GameObject man;
    //控制球的移动方向
    private Transform ball, hitPosition;
    //屏幕上击球的位置
    private Vector3 screenXY;

    //开局的时间
    public bool starGame;
    bool isrun;
    bool move = false;
    /// <summary>
    /// Depth in front of the camera at which the screen target is placed.
    /// </summary>
    public float offset = 80;

    //9那次粉红色的p的比例
    public float tipDistance = 500;

    //遗产球转动的速度
    float rs = 90;

    public bool runToScreen = true;
    private Transform opponent, fristopponent;
    

    AudioSource[] sbroke;

    private Transform ballHand, lhand;

    private bool wolfrun = false;

    /// <summary>
    /// Half-width in pixels of the square around screenXY that accepts a press; Start recomputes
    /// it.
    /// </summary>
    float activeSize = 50;

    RectTransform canvas, point, p1, p2;

    UnityEngine.UI.Image p2Img, p3Img;
    RectTransform glass, score;
    GameObject startButton;

    Vector3 canvasXY;
    bool apper = false, last = false;
    /// <summary>
    /// Pulse clock shared by UIAnimation and show; it wraps to 0 after 1.5 s.
    /// </summary>
    float scaletime = 0;

    private int count = 0;

    bool isshow = false;

    private List<RectTransform> numList = new List<RectTransform>();


    Sprite[] sp;

    //切换摄像机角度相关参数
    private bool changedir = true;
    private bool rotationChange = true;

    //时间流逝相关参数
    private float groundTime;

    // Use this for initialization
    void Start()
    {
        sp = Resources.LoadAll<Sprite>("shuzi");

        cam = GameObject.Find("Camera").GetComponent<Camera>();

        hitPosition = new GameObject().transform;
        hitPosition.name = "hitPosition";
        hitPosition.parent = cam.transform;


        ball = GameObject.Find("ball1").transform;

        opponent = new GameObject("opponent").transform;
        opponent.position = GameObject.Find("weponPoint").transform.position;
        opponent.parent = GameObject.Find("weponPoint").transform;

        fristopponent = GameObject.Find("fristWeponPoint").transform;

        ballHand = GameObject.Find("ballhand").transform;
        lhand = GameObject.Find("lhand").transform;

        ball.position = lhand.position;
        ball.parent = lhand;

        sbroke = GetComponents<AudioSource>();

        man = this.transform.Find("man").gameObject;


        //UI里面的组件


        canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();

        point = GameObject.Find("point").GetComponent<RectTransform>();

        p1 = GameObject.Find("p1").GetComponent<RectTransform>();

        p2 = GameObject.Find("p2").GetComponent<RectTransform>();
        
        glass = GameObject.Find("glass").GetComponent<RectTransform>();

        p2Img = p2.GetComponent<UnityEngine.UI.Image>();

        p3Img = GameObject.Find("p3").GetComponent<UnityEngine.UI.Image>();

        startButton = GameObject.Find("startButton");

        score = GameObject.Find("score").GetComponent<RectTransform>();

        // Converts p3_main's width from canvas units to pixels: 100 wide on an 800-unit canvas and
        // a 1600-pixel screen gives 200.
        activeSize = GameObject.Find("p3_main").GetComponent<RectTransform>().sizeDelta.x * Screen.width / canvas.sizeDelta.x;

        Debug.Log(activeSize);

        glass.gameObject.SetActive(false);
        point.gameObject.SetActive(false);

        changeCount();
    }

    // Update is called once per frame
    void Update()
    {
        //游戏开始
        if (starGame == true && !isrun)
        {
            if (runToScreen == true)
            {
                // 1 minus a value in 0.1..0.9 stays in 0.1..0.9, so the target keeps at least a
                // tenth of the screen from each edge.
                screenXY = new Vector3(Screen.width * (1 - UnityEngine.Random.Range(0.1f, 0.9f)), Screen.height * (1 - UnityEngine.Random.Range(0.1f, 0.9f)), offset);

                // The same point in canvas units, used to place the hint and the glass image.
                canvasXY = new Vector3(screenXY.x * canvas.sizeDelta.x / Screen.width, screenXY.y * canvas.sizeDelta.y / Screen.height, 0);

                //投掷到指定位置
                hitPosition.position = cam.ScreenToWorldPoint(screenXY);

                ball.parent = hitPosition;
                ball.localScale = new Vector3(10, 10, 10);

                // runningBall sets isrun before its first yield, so the checks later in this
                // Update already see a running throw.
                StartCoroutine(runningBall(hitPosition));
            }
            else
            {
                ball.parent = null;

                // The ground target moves to a random x within 100 units of this object, keeping
                // its y and z.
                fristopponent.position = new Vector3(this.transform.position.x + UnityEngine.Random.Range(-1f, 1f) * 100f, fristopponent.position.y, fristopponent.position.z);

                wolfrun = true;

                StartCoroutine(runningBall(fristopponent));
            }

            sbroke[2].Play();
        }

        //球投射到屏幕上
        if (runToScreen == true && isrun == true)
        {
            Vector3 lp = cam.WorldToScreenPoint(ball.position);

            if (lp.x > 0 && lp.x < Screen.width && lp.y > 0 && lp.y < Screen.height)
            {
                // hitPosition is a child of the camera, so while on screen the ball follows camera
                // moves.
                ball.parent = hitPosition;
            }
            else
            {
                ball.parent = null;
            }

            ball.localScale = new Vector3(10, 10, 10);
        }

        //提示位置
        if (isrun == true && runToScreen == true && Vector3.Distance(ball.position, hitPosition.position) < tipDistance && move == true)
        {
            apper = true;
        }

        //投掷成功,开发阶段加上move
        Vector3 inputScreenPos = Input.mousePosition;

        // A press counts inside a square of half-width activeSize around screenXY while the ball
        // is within 30% of tipDistance, e.g. 150 units with 500.
        if (Input.GetMouseButton(0) && runToScreen == true && inputScreenPos.x < screenXY.x + activeSize && inputScreenPos.x > screenXY.x - activeSize && inputScreenPos.y < screenXY.y + activeSize && inputScreenPos.y > screenXY.y - activeSize && Vector3.Distance(ball.position, hitPosition.position) < tipDistance * 0.3f)
        {
            count++;
            changeCount();
            apper = false;
            move = false;
        }

        UIAnimation();

        groundAnimation();
    }

    IEnumerator runningBall(Transform target)
    {
        float angle = 0;

        //角度
        if (runToScreen == true)
        {
            // Lower targets get steeper arcs: a target at 20% of the screen height gives (1 - 0.2)
            // * 45 = 36 degrees.
            angle = (Screen.height - screenXY.y) / Screen.height * 45;
        }
        else
        {
            // The int overload, so 10 to 44 degrees.
            angle = UnityEngine.Random.Range(10, 45);
        }

        //速度
        float speed = 100 + count * 10;

        //目标距离
        float distanceToTarget = Vector3.Distance(ball.position, target.position);

        isrun = true;
        move = true;

        while (move)
        {
            // The ball faces the target, then is pitched by an angle in proportion to the
            // remaining share of the distance, so its arc flattens on arrival.
            ball.LookAt(target, cam.transform.up);

            //随着距离的缩短，球逐渐摆正 Mathf.Min：取最小那个值
            float curangle = Mathf.Min(1, Vector3.Distance(ball.position, target.position) / distanceToTarget) * angle;

            //Clamp(制定范围内随机数)  潜规则：如果夹在最小和最大中间，就用中间的值，如果小于最小，用最小，如果大于最大，用最大：Clamp(-houdu, -angle, angle) 
            ball.rotation = ball.rotation * Quaternion.Euler(Mathf.Clamp(-curangle, -angle, angle), 0, 0);

            //现在球和目标物体的距离
            float currentDist = Vector3.Distance(ball.position, target.position);


            //容许误差，当距离小于0.5f时（误差在0.5以内）取消当前循环
            if (currentDist < 0.5f)
            {
                apper = false;
                move = false;

                // Reaching the screen target means the catch was missed, so broke ends the game.
                if (runToScreen == true)
                {
                    StartCoroutine(broke());
                }

            }

            // Speed starts at 100 plus 10 per catch (count 3 gives 130) and falls by 10 each
            // second.
            speed -= Time.deltaTime * 10;

            // Capped at the remaining distance so the ball never passes the target.
            ball.Translate(Vector3.forward * Mathf.Min(speed * Time.deltaTime, currentDist));

            yield return null;
        }

        if (runToScreen == true)
        {
            ball.position = hitPosition.position;
        }

        // After broke has set runToScreen false, this sets it true, so the next game opens with a
        // screen throw; otherwise throws alternate.
        runToScreen = !runToScreen;
        isrun = false;
    }

    void UIAnimation()
    {

        // The hint is moved and shown or hidden only when apper changes.
        if (last != apper)
        {
            last = apper;

            point.anchoredPosition = canvasXY;

            point.gameObject.SetActive(apper);
        }

        if (apper)
        {

            float d = Time.deltaTime;

            float dis = Vector3.Distance(ball.position, hitPosition.position);

            p1.Rotate(-Vector3.forward * rs * d);

            scaletime += d;

            if (scaletime > 1.5)
            {
                scaletime = 0;
            }

            // p1 grows to about 1.2 in the first 0.1 s of each 1.5 s cycle, then shrinks by 0.2
            // per second.
            if (scaletime < 0.1)
            {
                p1.localScale = Vector3.one * (1 + scaletime * 2);
            }
            else
            {
                p1.localScale -= Vector3.one * d / 5;
            }

            p2.Rotate(Vector3.forward * rs * d);


            // 350 units away with tipDistance 500 gives 0.7 + 0.3 = 1, and 100 gives 0.5;
            // Color.Lerp clamps, so colours stay green beyond tipDistance.
            float size = dis / tipDistance + 0.3f;

            size = size > 1 ? 1 : size;

            p2.localScale = Vector3.one * size;


            p2Img.color = Color.Lerp(Color.red, Color.green, dis / tipDistance);

            p3Img.color = Color.Lerp(Color.red, Color.green, dis / tipDistance);
        }
    }

    void groundAnimation()
    {
        // wolfposition clears wolfrun at once, so the jump starts once per ground throw; the
        // trigger range grows by 5 per catch.
        if (wolfrun && !runToScreen && Vector3.Distance(ball.position, fristopponent.position) < 150 + count * 5)
        {
            StartCoroutine(wolfposition());
        }

        // Attack is not restarted while playing; idle is queued after it.
        if (!runToScreen && Vector3.Distance(ball.position, fristopponent.position) < 60 && !animation.IsPlaying("attack"))
        {
            animation.CrossFade("attack");
            animation.CrossFadeQueued("idle");

        }
    }

    IEnumerator broke()
    {
        runToScreen = false;
        starGame = false;
        count = 0;
        changeCount();
        ball.position = opponent.position;
        ball.parent = opponent;

        glass.anchoredPosition = canvasXY;
        glass.gameObject.SetActive(true);

        sbroke[0].Play();
 
        startButton.GetComponent<Button>().interactable = true;

        yield return new WaitForSeconds(3);

        glass.gameObject.SetActive(false);

    }



    //开始
    IEnumerator begin()
    {
        Debug.Log("zhi xing ");
        ball.position = lhand.position;
        ball.parent = lhand;

        animation.CrossFade("start");

        // Both reparenting steps run in one frame, so the ball starts in ballHand.
        ball.position = ballHand.position;
        ball.parent = ballHand;

        yield return new WaitForSeconds(1);

        animation.CrossFade("idle");

        starGame = true;
    }

    //重新开始游戏
    public void restart()
    {
        GameObject go = GameObject.Find("tips");

        if (go)
        {
            go.SetActive(false);
        }

        // Stays disabled until broke enables it at the end of a game.
        startButton.GetComponent<Button>().interactable = false;

        StartCoroutine(begin());

        glass.gameObject.SetActive(false);
    }

    public void howToPlay()
    {
        StartCoroutine(show());
    }

    IEnumerator show()
    {
        // isshow keeps a second press from starting another demo while one runs.
        if (!isshow)
        {
            Debug.Log("asdfasdf");
            isshow = true;
            point.gameObject.SetActive(true);
            bool start = true;
            float distance = 200;

            while (start)
            {
                float t = Time.deltaTime;

                p1.Rotate(-Vector3.forward * rs * t);

                scaletime += t;

                if (scaletime > 1.5)
                {
                    scaletime = 0;
                }

                if (scaletime < 0.1)
                {
                    p1.localScale = Vector3.one * (1 + scaletime * 2);
                }
                else
                {
                    p1.localScale -= Vector3.one * t / 5;
                }

                p2.Rotate(Vector3.forward * rs * t);


                float size = distance / tipDistance + 0.3f;

                size = size > 1 ? 1 : size;

                p2.localScale = Vector3.one * size;



                p2Img.color = Color.Lerp(Color.red, Color.white, distance / tipDistance + 0.2f);

                p3Img.color = Color.Lerp(Color.red, Color.white, distance / tipDistance + 0.2f);

                // A virtual distance falls from 200 to 0 at 50 per second, about 4 s, driving p2
                // as a real approach would.
                distance -= 50 * t;


                if (distance < 0)
                {
                    distance = 0;
                    start = false;
                }

                yield return null;
            }

            point.gameObject.SetActive(false);

            isshow = false;
        }
    }
    /// <summary>
    /// 野狼位置
    /// </summary>
    /// <returns></returns>
    IEnumerator wolfposition()
    {
        wolfrun = false;

        Vector3 lastposition = man.transform.position;
        // The character moves 12 units past the ground target along x, keeping its y and z, over
        // one second.
        Vector3 nextpositon = new Vector3(fristopponent.position.x + 12, man.transform.position.y, man.transform.position.z);

        float t = 0;

        animation.CrossFade("jump");

        while (true)
        {
            t += Time.deltaTime;

            man.transform.position = Vector3.Lerp(lastposition, nextpositon, t);

            if (t > 1)
            {
                break;
            }

            yield return null;
        }
    }

    void changeCount()
    {
        int listLength = numList.Count;

        for (int i = 0; i < listLength; i++)
        {
            Destroy(numList[i].gameObject);
        }

        numList.Clear();

        // Old digits are destroyed, then one square image per digit is laid out from the top
        // centre: 37 puts 3 and 7 at 0.5 and 1.5 score heights.
        int[] num = coculateNum(count).ToArray();

        if (num.Length > 0)
        {
            for (int i = 0; i < num.Length; i++)
            {
                RectTransform rt = new GameObject("ting").AddComponent<RectTransform>();

                rt.parent = canvas.transform;

                rt.localScale = Vector3.one;

                rt.anchorMax = new Vector2(0.5f, 1);
                rt.anchorMin = rt.anchorMax;

                rt.sizeDelta = new Vector2(score.sizeDelta.y, score.sizeDelta.y);

                // Indexes sprites by digit value, so sprite d must show digit d.
                rt.gameObject.AddComponent<Image>().sprite = sp[num[i]];

                rt.anchoredPosition = new Vector3((i + 0.5f) * score.sizeDelta.y, -score.sizeDelta.y * 0.65f, 0);

                numList.Add(rt);
            }

            StartCoroutine(numAnimation());
        }
    }

    private List<int> coculateNum(int damage)
    {
        List<int> num = new List<int>();

        int r = 0;

        if (damage != 0)
        {
            // For 305: i=1 gives 5, i=10 gives (5 - 5)/10 = 0, i=100 gives (305 - 5)/100 = 3, and
            // the loop stops at 1000; Reverse yields 3, 0, 5.
            for (int i = 1; damage / i != 0; i *= 10)
            {
                num.Add((damage % (i * 10) - r) / i);

                r = damage % (i * 10);
            }
            num.Reverse();
        }
        else
        {
            // Zero still yields one digit.
            num.Add(0);
        }

        return num;
    }

    IEnumerator numAnimation()
    {
        float t = Time.time;

        // Digits grow by one score height per second for half a second, about 1.5 times, then
        // reset.
        while (Time.time - t < 0.5f)
        {
            foreach (RectTransform item in numList)
            {
                item.sizeDelta += new Vector2(score.sizeDelta.y, score.sizeDelta.y) * Time.deltaTime;
            }

            yield return null;
        }

        for (int i = 0; i < numList.Count; i++)
        {
            RectTransform rt = numList[i];

            rt.sizeDelta = new Vector2(score.sizeDelta.y, score.sizeDelta.y);
        }
    }
}
