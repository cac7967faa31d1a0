/// <summary>
/// 模型旋转轴
/// </summary>
public enum ModleRotationAxis
{
    AxisY,
    AxisZ
}
