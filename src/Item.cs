/// <summary>
/// 网络模型条目数据
/// </summary>
public class Item
{
    /// <summary>
    /// Plain auto-properties with no logic; each value is whatever the caller assigns.
    /// </summary>
    public int totalCount { get; set; }

    /// <summary>
    /// URL strings are kept exactly as set; nothing here checks or formats them.
    /// </summary>
    public string u3d_downLoad_url { get; set; }

    public string thumbnail_url { get; set; }

    public string authorPic_url { get; set; }

    public string userName { get; set; }

    public string modelName { get; set; }

    public int viewCount { get; set; }

    public int likeCount { get; set; }

    public string uIdHash { get; set; }
}
