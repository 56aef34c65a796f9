/// <summary>
/// Class-type numbers written as "__type" in the serialized documents; ObjectManager.CreateGameObject
/// maps each back to its class, and the server uses the same numbers.
/// </summary>
public static class ClassType
{
    /// <summary>
    /// Each value must match the server's number for the class; ObjectManager.CreateGameObject
    /// throws ArgumentException for any number it has no case for.
    /// </summary>
    public const int GamePlayer = 1;
    public const int GameWorld = 2;
    public const int GamePackage = 3;
    public const int GameCard = 4;
    public const int GameShop = 5;
    public const int GameScene = 6;
    /// <summary>
    /// Some names carry a ClassType_ prefix; ObjectManager refers to them exactly as written.
    /// </summary>
    public const int ClassType_GameBattleScene = 7;
    public const int GameCharactor = 8;
    public const int GameEnemy = 9;
    public const int GamePlane = 10;
    public const int GameUnion = 11;
    public const int ClassType_GameArenaMember = 12;
    public const int GameMapFB = 13;
    public const int ClassType_GameArenaLog = 14;
    public const int GameMapDefense = 15;
    public const int ClassType_GameAntiAddiction = 16;
    public const int GameMail = 17;
    public const int GameMailBox = 18;
    public const int GameMapMirrorLevel = 19;
    public const int GameGroup = 29;
    public const int GameGroupMember = 30;
    public const int GameMapArena = 36;
    public const int Skill = 46;
    public const int GameMapArena2 = 47;
    public const int GameMapActivity = 49;
    public const int GameFriendMgr = 52;
    public const int GameDriver = 53;
    public const int GameBoss = 55;
    public const int GameMirrorSystem = 60;
    /// <summary>
    /// NetObject.EnumType.WHEEL2 uses this number too, and CreateGameObject builds a
    /// UIwheelsprizeNetobject for it.
    /// </summary>
    public const int UIWheelsPrize = 61;
}

/// <summary>
/// CLASSTYPE repeats three of the numbers above as enum members, so casting between an int class
/// type and this enum keeps the value.
/// </summary>
public enum CLASSTYPE
{
    CT_GAMESHOP = ClassType.GameShop,
    CT_GAMESCENE = ClassType.GameScene,
    CT_GAMEUNION = ClassType.GameUnion,
}
