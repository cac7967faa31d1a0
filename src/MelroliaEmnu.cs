/*
 * Groups five enums for model display, UI state, recognition method, bundle type and network
 * state; none gives explicit values, so each member's number is its position counting from 0, and
 * inserting or reordering members changes those numbers.
 */
namespace MelroliaEmnu
{
    /// <summary>
    /// 模型展示方式
    /// </summary>
    public enum ModelShowType
    {
        IdentificationDisplay,
        DirectDisplay,
        Dweb,
        SlamScene_Display
    }

    /// <summary>
    /// 界面状态
    /// </summary>
    public enum UIStateView
    {
        VuforiaARView
    }

    /// <summary>
    /// 识别方式
    /// </summary>
    public enum AppRecongnizeType
    {
        ReadingQRCode,
        ReadingImageTarget
    }

    /// <summary>
    /// 资源包类型
    /// </summary>
    public enum AppLoadingBundleType
    {
        NormalImage_Bundle,
        FitOrdinary_TrackImage_Bundle,
        FitQrCode_TrackImage_Bundle,
        Common_GO_Bundle,
        Tshrit_TrackImage_Bundle
    }

    /// <summary>
    /// 网络状态
    /// </summary>
    public enum AppNetStateType
    {
        NoNetWork,
        Wifi,
        MobileNet
    }
}
