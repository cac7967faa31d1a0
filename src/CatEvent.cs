/*
 * Runs a tapping mini-game in which a bag keeps launching bombs or ingots along +z under strong
 * gravity that pulls them back along -z. Holding the mouse over an item destroys it with an effect
 * and a sound, and lowers or raises a counter. Once the count passes 7, spawning ends and the bag
 * gives way to a cat that walks toward the pointer. Effects and items sit under one shared parent,
 * and items are also kept in a list that a repeating cleanup prunes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 点击袋子抛出的元宝和炸弹的游戏逻辑
/// </summary>
public class CatEvent : MonoBehaviour {
    public GameObject bag;
    public Animation an_bag;

    public GameObject cat;
    public Animation an_cat;

    public GameObject boom;
    public GameObject ingot;
    public Text textCount;

    public GameObject fx_explosion;
    public GameObject fx_flash;

    public AudioClip sound_explor;
    public AudioClip sound_gold;

    /// <summary>
    /// 计次数
    /// </summary>
    private int count;
    private Camera cam;
    private Transform father;
    /// <summary>
    /// True while items spawn; it turns false when the cat appears, which ends the spawn loop and
    /// enables cat movement.
    /// </summary>
    private bool stop = true;
    private float appearTime = 0.5f;
    /// <summary>
    /// Gravity is set opposite to this direction, so launched items fly out along +z and fall back
    /// toward -z.
    /// </summary>
    private Vector3 dir = new Vector3(0, 0, 1);//全局抛出方向
    /// <summary>
    /// Spawned items, pruned by Clean once destroyed or once past z -100.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();

    void Start () {
        // GameObject.Find returns null when no object named Camera exists, and GetComponent on
        // that null then throws.
        cam = GameObject.Find("Camera").GetComponent<Camera>();

        //自动生成全局父节点
        father = new GameObject("--father--").transform;
        //修改全局重力
        Physics.gravity = dir * -250f;
        //开启生成物体
        StartCoroutine(AppearItem());
        //启动清理无用物体
        InvokeRepeating("Clean", 10, 2f);
    }

    void Update() {
        RaycastHit hitInfo;
        // GetMouseButton is true on every frame the button is held, so dragging across items hits
        // each one in turn; the raycast reports the nearest collider under the pointer.
        if(Input.GetMouseButton(0) && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hitInfo)) {
            // Items are told apart by substring, which also matches instance names carrying
            // Unity's "(Clone)" suffix.
            if(hitInfo.transform.name.Contains("Boom")) {
                CreateFX(fx_explosion, hitInfo.point, 1f);
                CreateSound(sound_explor);
                // The count has no lower bound, so hitting bombs can drive it negative.
                count--;
                Destroy(hitInfo.transform.gameObject);
            } else if(hitInfo.transform.name.Contains("Ingot")) {
                count++;
                GameObject.Destroy(hitInfo.transform.gameObject);
                CreateFX(fx_flash, hitInfo.point, 1f);
                CreateSound(sound_gold);
                // A count of 8 switches from spawning to the cat: the bag's parent Animator is
                // disabled, the bag is hidden, and the cat is shown idling.
                if(count > 7) {
                    stop = false;
                    bag.transform.parent.GetComponent<Animator>().enabled = false;
                    bag.SetActive(false);
                    cat.SetActive(true);
                    an_cat.Play("idle");
                }
            }
            // The label refreshes whenever the ray hits any collider while the button is held,
            // even one that is neither item.
            textCount.text = count.ToString();
        }

        // After the switch, holding the button steers the cat across the horizontal plane toward
        // the hit point.
        if(!stop && Input.GetMouseButton(0)) {
            RaycastHit hit;
            bool isCollider = Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit);
            // Hits within 10 units of the camera are ignored.
            if (isCollider && Vector3.Distance(hit.point, cam.transform.position) > 10f) {
                // Moves at 100 units per second toward the hit's x and z, leaving y alone; e.g.
                // cat at (0,0,0) and hit at (3,5,4) give direction (0.6,0,0.8), so at deltaTime
                // 0.02 it moves (1.2,0,1.6).
                cat.transform.position += new Vector3(hit.point.x - cat.transform.position.x, 0f, hit.point.z - cat.transform.position.z).normalized * 100 * Time.deltaTime;
            }
        }
    }

    public void CreateFX(GameObject pre, Vector3 pos, float time = 1f, Quaternion rotation = new Quaternion()) {
        StartCoroutine(_CreateFX(pre, pos, time, rotation));
    }
    
    /// <summary>
    /// Spawns the effect with its forward axis pointing up, under the shared parent, and destroys
    /// it after time seconds.
    /// </summary>
    IEnumerator _CreateFX(GameObject pre, Vector3 pos, float time, Quaternion rotation) {
        GameObject go = Instantiate(pre, pos, Quaternion.LookRotation(Vector3.up));
        go.transform.SetParent(father);
        yield return new WaitForSeconds(time);
        Destroy(go);
    }

    void CreateSound(AudioClip clip, float volume = 1) {
        StartCoroutine(_CreateSound(clip, volume));
    }

    /// <summary>
    /// Each sound gets its own AudioSource on this object, so overlapping sounds don't cut each
    /// other off; each source is removed after 3 s, whatever the clip length.
    /// </summary>
    IEnumerator _CreateSound(AudioClip clip, float volume) {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.Play();
        yield return new WaitForSeconds(3);
        Destroy(source);
    }

    public void ShowCat () {
        StartCoroutine(_ShowCat());
    }

    /// <summary>
    /// Plays idle on the first Animation found in the cat or its children, then ends on the next
    /// frame.
    /// </summary>
    IEnumerator _ShowCat() {
        cat.GetComponentInChildren<Animation>().Play("idle");
        yield return null;
    }

    /// <summary>
    /// 控制物体随机生成
    /// </summary>
    IEnumerator AppearItem() {
        // The bag idles for 2 seconds, then plays its tu clip and starts spawning.
        an_bag.Play("idle");
        yield return new WaitForSeconds(2);
        an_bag.Play("tu");
        while(stop) {
            // Random.value above 0.65 picks a bomb, so about 35% of items are bombs and 65%
            // ingots.
            GameObject selection = Random.value > 0.65f ? boom : ingot;
            selection = GameObject.Instantiate(selection, bag.transform.position, new Quaternion(Random.value, Random.value, Random.value, Random.value));
            // Velocity is dir plus a sideways x in -0.3..0.3 and an upward y in 0..0.3, times 150;
            // offsets 0.2 and 0.1 give (30, 15, 150).
            selection.GetComponent<Rigidbody>().velocity = (dir + new Vector3(Random.Range(-0.3f, 0.3f), Random.value * 0.3f, 0)) * 150;
            selection.transform.SetParent(father);
            itemList.Add(selection);
            // One item per 0.5 s; stop is checked only after each wait.
            yield return new WaitForSeconds(appearTime);
        }
    }

    /// <summary>
    /// 清理无用物体
    /// </summary>
    void Clean () {
        // Destroyed items compare equal to null under Unity's equality and are simply dropped;
        // items past z -100 are removed from the list and destroyed.
        if(itemList.Count > 0) {
            // Backwards, so a removal does not skip the next entry.
            for(int i = itemList.Count - 1; i >= 0; i--) {
                if(itemList[i] == null) {
                    itemList.RemoveAt(i);
                    continue;
                }
                if(itemList[i].transform.position.z < -100) {
                    GameObject remove = itemList[i];
                    itemList.RemoveAt(i);
                    Destroy(remove);
                }
            }
        }
    }

    void OnDisEnable() {
        Physics.gravity = new Vector3(0, -9.8f, 0);
        if(father != null) {
            Destroy(father.gameObject);
        }
    }

    void OnDestroy() {
        // Restores a downward gravity of 9.8 and removes the shared parent together with any
        // effects and items under it.
        Physics.gravity = new Vector3(0, -9.8f, 0);
        if(father != null) {
            Destroy(father.gameObject);
        }
    }
}
