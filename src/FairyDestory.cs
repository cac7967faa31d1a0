/*
 * Provides one public method that deactivates both the assigned effect object and the mask object.
 */
using UnityEngine;

public class FairyDestory : MonoBehaviour {
    public GameObject fx;
    public GameObject mask;
    
  /// <summary>
  /// 隐藏特效和遮罩 
  /// </summary>
  public void DestoryMask () {
    fx.gameObject.SetActive(false);
    mask.gameObject.SetActive(false);
  }
}
