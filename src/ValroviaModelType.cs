/// <summary>
/// 首页模型分类
/// </summary>
public enum ValroviaModelType
{
    /// <summary>
    /// All is 0, and Other, the seventh member, is 6.
    /// </summary>
    All,
    Cultural_Relic,
    Game,
    Buildings,
    Portrait,
    Furniture,
    Other
}
