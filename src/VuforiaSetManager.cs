/*
 * Static helpers over the Vuforia CameraDevice singleton. ChangeCameraDirection restarts the
 * camera fully, sets video background mirroring for the chosen side, and returns whether the
 * restart succeeded. StopCamera and OpenCamera forward straight to Stop and Start and return their
 * result.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// 相机设置管理类
/// </summary>
public class VuforiaSetManager
{


    /// <summary>
    /// 切换AR相机状态的方法
    /// </summary>
    /// <param name="cameraDeviceMode">Camera device mode.</param>
    public static bool ChangeCameraDirection(CameraDevice.CameraDirection cameraDeviceMode)
    {
        // Order matters here. The device is stopped and deinitialised before Init switches
        // direction, and Start comes only after the background config is set.
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();
        CameraDevice.Instance.Init(cameraDeviceMode);

        // Front camera: reflection ON. Any other direction: reflection OFF.
        if (cameraDeviceMode == CameraDevice.CameraDirection.CAMERA_FRONT)
        {
            VuforiaRenderer.VideoBGCfgData config = VuforiaRenderer.Instance.GetVideoBackgroundConfig();
            config.reflection = VuforiaRenderer.VideoBackgroundReflection.ON;
            VuforiaRenderer.Instance.SetVideoBackgroundConfig(config);
        }
        else
        {
            VuforiaRenderer.VideoBGCfgData config = VuforiaRenderer.Instance.GetVideoBackgroundConfig();
            config.reflection = VuforiaRenderer.VideoBackgroundReflection.OFF;
            VuforiaRenderer.Instance.SetVideoBackgroundConfig(config);
        }

        // A false result means the camera did not restart; callers get the value unchanged.
        bool isContinue = CameraDevice.Instance.Start();
        return isContinue;

    }

    /// <summary>
    /// 关闭摄像机
    /// </summary>
    /// <returns></returns>
    public static bool StopCamera()
    {
        return CameraDevice.Instance.Stop();
    }

    /// <summary>
    /// 打开摄像机
    /// </summary>
    /// <returns></returns>
    public static bool OpenCamera()
    {
        return CameraDevice.Instance.Start();
    }

}
