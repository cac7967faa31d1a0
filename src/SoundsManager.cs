/*
 * Exposes audio sources assigned in the scene, such as the scan sound, through a static instance.
 */
using UnityEngine;

/// <summary>
/// 这个管理播放器类是作管管理播放声音的类
/// 内置很多枚举类型的声音作为游戏中容易出现的声音播放
/// </summary>
public class SoundsManager : MonoBehaviour
{
    private static SoundsManager instance;
    //识别的声音
    public AudioSource qr_code;

    public AudioSource onClick_ScanBtn;

    public AudioSource cutImgSound;

    public static SoundsManager Instance
    {
        get { return instance; }
    }

    private void Start()
    {
        // Set in Start, so Instance is still null for callers running in Awake.
        instance = this;
    }
}
