/*
 * Runs a catch game in which a character throws a ball at a random point just in front of the
 * camera, and the player must press on that point's screen position as the ball arrives. Update
 * launches each flight through runningBall, which flips runToScreen when it ends, so throws toward
 * the screen and returns to the ground target alternate. The flags isrun, move, apper and starGame
 * are shared between Update, the coroutines and the UI code. A hit raises count and redraws the
 * digit images; a ball reaching its target ends the round through broke. The begin coroutine,
 * started from restart, is what sets starGame again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
public class sport : MonoBehaviour
{
    /// <summary>
    /// Found by name in Start and moved between parents (hand, hit point, this object, opponent) as
    /// the game changes phase.
    /// </summary>
    private Transform ball;
    private Transform hitPosition;
    /// <summary>
    /// Pixel position of the current target; the input check in Update is centred on it.
    /// </summary>
    Vector3 screenXY;
    public bool starGame;
    /// <summary>
    /// True while a runningBall coroutine is in flight, which stops Update from launching another
    /// throw.
    /// </summary>
    bool isrun;
    /// <summary>
    /// Loop flag of runningBall; clearing it from Update (a hit) or from the loop itself (arrival)
    /// ends the flight.
    /// </summary>
    bool move;
    /// <summary>
    /// Depth of the hit point in front of the camera, passed as z to ScreenToWorldPoint.
    /// </summary>
    public float offset=80;
    public float tipDistance=20;
    public bool runToScreen=true;
    public Animation animation;
    public Camera cam;
    public GameObject man;
    Transform opponent;
    Transform fristopponent;
    AudioSource[] sbroke;
    Transform ballHand;
    Transform lhand;
    private bool wolfrun=false;

    private RectTransform canvas;
    private RectTransform point;
    private RectTransform p1;
    private RectTransform p2;
    private Image p2Img;
    private Image p3Img;
    private RectTransform glass;
    private RectTransform score;
    private float rs=90;
    /// <summary>
    /// Half the side of the square hit area around screenXY, in pixels.
    /// </summary>
    private float activeSize=50;
    private List<RectTransform> numList=new List<RectTransform>();
    public GameObject startButton;
    Vector3 canvasXY;
    /// <summary>
    /// True while the target marker should show; last holds the value UIAnimation applied most
    /// recently.
    /// </summary>
    bool apper;
    bool last;
    float scaletime;
    int count;
    bool isshow;
    bool changedir=true;
    bool rotationChange = true;
    float groundTime;
    void Start ()
    {
        // digit sprites; changeCount indexes this array by digit value, so it needs at least ten
        // entries.
        sp = Resources.LoadAll<Sprite>("shuzi");
        // The camera used is the first child of the object tagged MainCamera, not that object
        // itself.
        cam = GameObject.FindGameObjectWithTag("MainCamera").transform.GetChild(0).gameObject.GetComponent<Camera>();
        hitPosition = new GameObject().transform;
        hitPosition.name = "hitPosition";
        hitPosition.parent = cam.transform;
        ball = GameObject.Find("ball1").transform;
        opponent = new GameObject("opponent").transform;
        opponent.position = GameObject.Find ("weponPoint").transform.position;
        opponent.parent = GameObject.Find ("weponPoint").transform;
        fristopponent = GameObject.Find ("fristWeponPoint").transform;
        ballHand = GameObject.Find("ballhand").transform;
        lhand = GameObject.Find("lhand").transform;
        ball.position = lhand.position;
        ball.parent = lhand;
        // Index 0 plays in broke, 1 in begin and 2 at each throw, so at least three AudioSources
        // are required.
        sbroke = GetComponents<AudioSource>();
        man = transform.Find("man").gameObject;
        canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
        point = GameObject.Find("point").GetComponent<RectTransform>();
        p1 = GameObject.Find("p1").GetComponent<RectTransform>();
        p2 = GameObject.Find("p2").GetComponent<RectTransform>();
        glass = GameObject.Find("glass").GetComponent<RectTransform>();
        p2Img = p2.GetComponent<Image>();
        p3Img = GameObject.Find("p3").GetComponent<Image>();
        startButton = GameObject.Find ("startButton");

        score = GameObject.Find("score").GetComponent<RectTransform>();

        // Converts the p3_main width from canvas units to pixels, e.g. width 100 on a 960-wide
        // canvas with a 1920-pixel screen gives 200.
        activeSize = GameObject.Find("p3_main").GetComponent<RectTransform>().sizeDelta.x * Screen.width / canvas.sizeDelta.x;
        Debug.Log (activeSize);
        glass.gameObject.SetActive(false);
        point.gameObject.SetActive(false);
        changeCount();
        starGame = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // runningBall sets isrun before its first yield, so this launches exactly one flight.
        if(starGame&&!isrun)

        {
            if (runToScreen)
            {
                // Each coordinate falls between 10% and 90% of the screen, keeping the target away
                // from the edges.
                screenXY = new Vector3(Screen.width * (1 - UnityEngine.Random.Range(0.1f, 0.9f)), Screen.height * (1 - UnityEngine.Random.Range(0.1f, 0.9f)), offset);
                // Same point in canvas units, e.g. x 480 on a 1920-pixel screen with a 960-wide
                // canvas gives 240; used to place the marker and the glass image.
                canvasXY = new Vector3(screenXY.x * canvas.sizeDelta.x / Screen.width, screenXY.y * canvas.sizeDelta.y / Screen.height, 0);
                hitPosition.position = cam.ScreenToWorldPoint(screenXY);
                ball.parent = hitPosition;
                ball.localScale = new Vector3(5, 5, 5);//setball size
                StartCoroutine(runningBall(hitPosition));
            }
            else
            {
                ball.parent = this.transform;
                // The return target is shifted up to 50 units left or right of this object.
                fristopponent.position = new Vector3(transform.position.x + UnityEngine.Random.Range(-1f,1f) * 50, fristopponent.position.y, fristopponent.position.z);
                // Lets groundAnimation start the character's step toward the return target once.
                wolfrun = true;
                StartCoroutine(runningBall(fristopponent));
            }
            sbroke[2].Play();
        }


        if (runToScreen && isrun)
        {
            // While the ball is inside the view it is a child of the camera-bound hit point,
            // otherwise of this object.
            Vector3 screenPos = cam.WorldToScreenPoint(ball.position);
            if (screenPos.x > 0 && screenPos.x < Screen.width && screenPos.y > 0 && screenPos.y < Screen.height)
            {

                ball.parent = hitPosition;

            }
            else
            {
                ball.parent = this.transform;
            }
            ball.localScale = new Vector3(5, 5, 5);//setball size
        }

        // The marker appears once the ball is within tipDistance of the hit point during an active
        // flight.
        if (isrun && runToScreen && Vector3.Distance(ball.position, hitPosition.position) < tipDistance && move)
        {//distance tip
            apper = true;
        }//check distance between ball and target
        Vector3 mouseposition= Input.mousePosition;

        // Holding the button counts; the press must fall inside the square of side 2 × activeSize
        // around screenXY.
        if (starGame&&Input.GetMouseButton(0) && runToScreen && mouseposition.x < screenXY.x + activeSize && mouseposition.x > screenXY.x - activeSize && mouseposition.y < screenXY.y + activeSize && mouseposition.y > screenXY.y - activeSize)
        {
            // The catch only counts in the last 30% of the tip range, e.g. within 6 units when
            // tipDistance is 20.
            if(Vector3.Distance(ball.position, hitPosition.position) < tipDistance * 0.3f)
            {
                print("count++");
                count++; changeCount();
                apper = false;
                move = false; 
            }//ray and totchscree
        }//check mobile input



        UIAnimation();
        groundAnimation();
    }
    IEnumerator runningBall(Transform target)
    { 
        float angle;
     
        if (runToScreen)//startup
        {
			// Lower targets give a higher arc: a target at a quarter of the screen height gives (1
			// − 0.25) × 45 = 33.75 degrees.
			angle = ((Screen.height - screenXY.y) / Screen.height) * 45;
            
		}
        else
        {
            
            angle = UnityEngine.Random.Range(10,45);
        }
        // Throws speed up with the score. With count 0 the camera distance is divided by 3, and
        // with count 20 by 1.2; from count 30 on it stays divided by 0.3, ten times the start.
        float speed = Vector3.Distance(man.transform.position, this.cam.transform.position) / Mathf.Max(3 - count * 0.09f, 0.3f);
        // Speed never starts below 100 units per second.
        speed = speed < 100 ? 100 : speed;
        float distanceToTarget = Vector3.Distance(ball.position, target.position);
        isrun = true;
        move = true;
        while (move)
        {
            ball.LookAt(target,cam.transform.up);
			// The pitch shrinks with the share of distance left, so the ball starts tilted by the
			// full angle and flattens out; halfway it is tilted by angle / 2.
			float curangle = Mathf.Min(1f, Vector3.Distance(ball.position, target.position) / distanceToTarget) * angle;
			ball.rotation = ball.rotation * Quaternion.Euler(Mathf.Clamp(-curangle,-angle,angle), 0, 0);
			float currentDist=Vector3.Distance(ball.position, target.position);
			// Reaching the target on a screen-bound flight means the player missed, so broke ends
			// the round.
			if (currentDist < 0.5)
			{
				apper = false;
				move = false; if (runToScreen)
				{//which come to screen?
				    StartCoroutine(broke());
				}
			}
			speed -= Time.deltaTime * 10;
			// The step is capped at the remaining distance so the ball cannot overshoot the
			// target.
			ball.Translate(Vector3.forward * Mathf.Min(speed * Time.deltaTime,currentDist));
			yield return null;
		}
        // After a hit the ball is snapped onto the hit point before being thrown back.
        if(runToScreen){
        ball.position = hitPosition.position;
        }
		// broke sets runToScreen to false, so after a miss this flip leaves it true for the next
		// round.
		runToScreen = !runToScreen;
        isrun = false;
    }

    void UIAnimation()
    {
        // Position and visibility are only applied when apper changes, not every frame.
        if(last!=apper)
        {
            last = apper;  point.anchoredPosition = canvasXY; point.gameObject.SetActive(apper);
        }

        if (apper)
        {
            float time = Time.deltaTime;
            float target = Vector3.Distance(ball.position, hitPosition.position);
            p1.Rotate(-Vector3.forward * rs * time);
            scaletime += time;
            // p1 pulses on a 1.5 second cycle: it grows to 1.2 in the first 0.1 s, then shrinks by
            // 0.2 per second.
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
                p1.localScale = p1.localScale - Vector3.one * time / 5;

            }
            p2.Rotate(Vector3.forward * rs * time);
            // The inner ring tightens as the ball nears, e.g. distance 7 with tipDistance 20 gives
            // scale 0.65, with 0.3 at contact.
            float size = target / tipDistance + 0.3f;
            size = size > 1 ? 1 : size;
            p2.localScale = Vector3.one * size;
            // Color turns from green toward red as the ball approaches the hit point.
            p2Img.color = Color.Lerp(Color.red, Color.green, target / tipDistance);
            p3Img.color = Color.Lerp(Color.red, Color.green, target / tipDistance);

        }
    }

    void groundAnimation()
    {
        // A higher score makes the character start moving sooner: at count 4 the trigger distance
        // is 80 units.
        if(wolfrun==true&&runToScreen==false&&Vector3.Distance(ball.position,fristopponent.position)< 60 + count*5){//ball dist wopon
            StartCoroutine(wolfposition());
        }

        // Replays attack only when it is not already playing, then queues idle behind it.
        if(runToScreen==false&&Vector3.Distance(ball.position,fristopponent.position)<20&&!animation.IsPlaying("attack")){
            animation.CrossFade("attack");
            animation.CrossFadeQueued("idle");
        }
    }
    IEnumerator broke()
    {//everything back to startposition
        runToScreen = false;

        starGame = false;
        // Resets the score and redraws it as a single zero.
        count = 0;
        changeCount();
        ball.position = opponent.position;
        // The glass image is drawn where the missed target was and hidden again after three
        // seconds.
        ball.parent = opponent; glass.anchoredPosition = canvasXY; glass.gameObject.SetActive(true);
        sbroke[0].Play();
        startButton.SetActive(true);
        yield return new WaitForSeconds(3);
        glass.gameObject.SetActive(false);
    }
    /// <summary>
    /// Intro sequence of about five seconds; the ball sits in lhand, then moves to ballHand before
    /// play starts.
    /// </summary>
    IEnumerator begin()
    {
        ball.position = lhand.position;
        ball.parent = lhand;
        if(animation.IsPlaying("idle")){
            animation.CrossFade("scream");
        }
        yield return new WaitForSeconds(2.2f);
        sbroke[1].Play();
        yield return new WaitForSeconds(0.8f);
        animation.CrossFade("start");
        ball.position = ballHand.position;
        ball.parent = ballHand;
        yield return new WaitForSeconds(2.0f);
        animation.CrossFade("idle");
        // Play only resumes here, which makes Update launch the first throw.
        starGame = true;

    }
    public void restart()
    {

        startButton.SetActive(false);
        // GameObject.Find returns only active objects, so tips is hidden the first time and
        // skipped afterward.
        GameObject tips = GameObject.Find("tips");

        if (tips)
        {
            tips.SetActive(false);
        }

        startButton.GetComponent<Button>().interactable = true;

        StartCoroutine(begin());
        glass.gameObject.SetActive(false);

    }
    public void howToPlay()
    {
        
        StartCoroutine(show());

    }
    /// <summary>
    /// Demo of the target marker; isshow keeps overlapping calls from running it twice at once.
    /// </summary>
    IEnumerator show()
    {
        if (!isshow)
        {
            isshow = true;
            point.gameObject.SetActive(true);
            bool temp = true;
            // A fake distance falling by 50 per second, so the demo lasts four seconds.
            float distance = 200;
            while (temp)
            {
                float time = Time.deltaTime;
                p1.Rotate(-Vector3.forward * rs * time);
                // Shares scaletime and p1 with UIAnimation, so both change the same pulse.
                scaletime += time;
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
                    p1.localScale = p1.localScale - Vector3.one * time / 5;

                }
                p2.Rotate(Vector3.forward * rs * time);
                float size = distance / tipDistance + 0.3f;
                size = size > 1 ? 1 : size;
                p2.localScale = Vector3.one * size;
                // Color.Lerp clamps its factor, so the colour stays white until the fake distance
                // drops below 0.8 × tipDistance.
                p2Img.color = Color.Lerp(Color.red, Color.white, distance / tipDistance + 0.2f);
                p3Img.color = Color.Lerp(Color.red, Color.white, distance / tipDistance + 0.2f);
                distance -= 50 * time;
                if (distance < 0)
                {
                    distance = 0;
                    temp = false;

                }
                yield return null;
            }
            point.gameObject.SetActive(false);
            isshow = false;
        }
    }

    IEnumerator wolfposition()
    {
        // Cleared first so groundAnimation does not start this again on later frames.
        wolfrun=false;
        Vector3 lastposition=man.transform.position;
        // Only x changes: the character ends 10 units to the right of the return target.
        Vector3 nextpositon=new Vector3(fristopponent.position.x+10,man.transform.position.y,man.transform.position.z);
        float temp=0;
        if(man.transform.position.x>fristopponent.position.x)
        {
            animation.CrossFade("left");
        }
        else{
            animation.CrossFade("right");
        }
        while(true)
        {
            temp += Time.deltaTime;
            // The interpolation factor reaches 1 after one second.
            man.transform.position=Vector3.Lerp(lastposition,nextpositon,temp);
            if(temp>1)
            break;
            yield return null;
        }

    }

    void changeCount()
    {
        // Old digit images are destroyed and rebuilt on every score change.
        foreach (var item in numList)
        {
            Destroy(item.gameObject);

        }
        numList.Clear();
        List<int> nums = coculateNum(count);

        // coculateNum always returns at least one digit, so this branch always runs.
        if(nums.Count > 0){
        for (int i = 0; i < nums.Count; i++) {
            
            RectTransform num = new GameObject("ting").AddComponent<RectTransform>();
            
               num.parent = canvas.transform;
               num.localScale = Vector3.one;
                num.anchorMax = new Vector2(0.65f, 0.99f);
                num.anchorMin = num.anchorMax;
                num.sizeDelta = new Vector2(score.sizeDelta.y, score.sizeDelta.y);
                num.gameObject.AddComponent<Image>().sprite = sp[nums[i]];
               // Digits sit left to right from the anchor, each a square the height of score,
               // centred half a digit in.
               num.anchoredPosition = new Vector3((i + 0.5f) * score.sizeDelta.y, -(score.sizeDelta.y * 0.65f), 0);


            numList.Add(num);
    
        }
        StartCoroutine(numAnimation());
        }
        
        

    }

    Sprite[] sp;

    /// <summary>
    /// Splits a non-negative number into its decimal digits, most significant first; 305 gives 5,
    /// 0, 3 from the loop and 3, 0, 5 after reversing.
    /// </summary>
    List<int> coculateNum(int damage)
    {
        List<int> numlist = new List<int>();
        int temp = 0;
        if (damage != 0)
        {
            for (int i = 1; damage / i != 0; i *= 10)
            {
                numlist.Add((damage % (i * 10) - temp) / i);
                temp = damage % (i * 10);
            }
            numlist.Reverse();
            
        }
        else
        {
            // Zero still produces one digit so the score shows 0.
            numlist.Add(0);
        }
        return numlist;
    }

    IEnumerator numAnimation()
    {
        float t = Time.time;
        // Digits grow by their base size per second for half a second, then snap back to that
        // size.
        while (Time.time - t < 0.5f)
        {
            foreach (var item in numList)
            {

                item.sizeDelta += new Vector2(score.sizeDelta.y, score.sizeDelta.y) * Time.deltaTime;
            }

            yield return null;

        }
        for (int i = 0; i < numList.Count; i++)
        {
            RectTransform item = numList[i];
            item.sizeDelta = new Vector2(score.sizeDelta.y, score.sizeDelta.y);
        }
    }

	/// <summary>
	/// The ball and hitPosition can sit outside this object's hierarchy (hitPosition is parented to
	/// the camera), so both are destroyed here.
	/// </summary>
	void OnDestroy(){
           	if (ball != null) {
        
	   		ball.parent=transform;
	        Destroy(ball.gameObject);//write over
        }
        if (hitPosition != null)
        {
            Destroy(hitPosition.gameObject);
        }
	}
}
