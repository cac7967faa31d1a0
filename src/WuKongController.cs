/*
 * On start, instantiates the UI prefab under the first Canvas below the object named UIRoot and
 * scales it, then sets the center transform and Z rotation axis on this object's
 * ShowModleController; destroying this object also destroys that UI instance.
 */
using UnityEngine;

/// <summary>
/// 悟空
/// </summary>
public class WuKongController : MonoBehaviour {
    public GameObject _uiObject;
    GameObject uigo;
    public Vector3 pos_center = new Vector3(0, -265, 3);
    public Vector3 rot_center = Vector3.zero;

    void Start () {
        init();
    }

    void init() {
        var canvas = GameObject.Find("UIRoot").transform;
        uigo = GameObject.Instantiate(_uiObject);
        uigo.transform.SetParent(canvas.GetComponentInChildren<Canvas>().transform, false);
        uigo.transform.localScale = new Vector3(1.8f, 1.8f , 2);
        transform.GetComponent<ShowModleController>().SetModleToCenterTran(pos_center, rot_center);
        transform.GetComponent<ShowModleController>()._rotationAxis = ModleRotationAxis.AxisZ;
    }

    void OnDestroy() {
        DestroyImmediate(uigo);
    }
}
