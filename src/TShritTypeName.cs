/// <summary>
/// T恤识别图类型
/// </summary>
public enum TShritTypeName
{
    /// <summary>
    /// No member has an explicit value, so Drum_Black_T is 0 and WuKong, the eighteenth, is 17.
    /// </summary>
    Drum_Black_T,
    Drum_White_T,
    Fairy_T,
    IronMan_Black_T,
    IronMan_White_T,
    KingSa_T,
    LuckyCat_T,
    Master_T,
    Organs_Black_T,
    Organs_White_T,
    Pottery_HeNan_T,
    Tech_T,
    MilBoy_T,
    Wofl_T,
    Expo_T,
    DwebRobot,
    Cat_t,
    WuKong
}
