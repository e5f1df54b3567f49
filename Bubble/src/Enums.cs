namespace Bubble
{
    /// <summary>
    /// Values are fixed explicitly, so storing or comparing them as numbers stays stable if members
    /// are reordered.
    /// </summary>
    public enum BarDirection
    {
        Top = 0,
        Button = 1,
        Left = 2,
        Right = 3,
        Center = 4,
    }

    /// <summary>
    /// Ordinary colours run 0 to 8; the values from 9 on are special kinds.
    /// </summary>
    public enum BubbleKind
    {
        Yellow = 0,
        Red = 1,
        Green = 2,
        Purple = 3,
        Dark = 4,
        LightBlue = 5,
        LightRed = 6,
        Blue = 7,
        Orange = 8,
        ElectricEffect = 9,
        Special = 10,
        Wood = 11,
        Money = 12,
        Bomb = 13,
        Air = 14,
        Null = 15,
        ProBom = 16,
        ProSep = 17,
        WillFall = 18,
    }

    public enum ElectricEffectType
    {
        Line = 0,
        Bezier = 1,
        CatmullRom = 2,
        Null = 3,
    }

    public enum GameState
    {
        Start = 0,
        Playing = 1,
        WillOver = 2,
        GameOver = 3,
    }

    /// <summary>
    /// Boost ids as stored in VariableBank.puzzleTakePro / endlessTakePro: bomb, aim line, wildcard.
    /// </summary>
    public enum ItemType
    {
        bomb = 1,
        motion = 2,
        jianxuan = 3,
    }

    /// <summary>
    /// Stored "ShootType" values: Next (2) shoots with the shoot button instead of on release.
    /// </summary>
    public enum ShootType
    {
        Next = 2,
    }
}
