/// <summary>
/// kudan模型放置状态
/// </summary>
public enum kudanModelState
{
    Put,
    Pull
}
