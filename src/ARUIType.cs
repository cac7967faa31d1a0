/// <summary>
/// AR界面模式
/// </summary>
public enum ARUIType
{
    VuforiaUI,
    KudanUI
}
