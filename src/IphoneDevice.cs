/// <summary>
/// 设备类型
/// </summary>
public enum IphoneDevice
{
    None,
    IphoneX
}
