// Part of the host: Unity's scene "Factory" (the robot factory).
using UnityEngine;

/// <summary>
/// What the scripts find in the scene "Factory", as blank placeholders: the object "UIFactory"
/// with its UIFactory, whose tabs and details panel the scene saves hidden (PopPanel opens under
/// it); the UIManager with its Root (PopReplacePanel opens under it); the GameMapFactory that
/// shows the chosen robot, with its target dummy (a battler of the first robot's row). Its model
/// viewer (UIActorModle) is made with the scene "Main"'s, in Host.LoadLevel.
/// </summary>
public static class FactoryScene
{
    public static void Load()
    {
        Resources.Placeholder("UIManager").AddComponent<UIManager>();

        GameObject mapObject = Resources.Placeholder("GameMapFactory");
        mapObject.SetActive(false);
        GameMapFactory map = mapObject.AddComponent<GameMapFactory>();
        GameEnemy dummy = new GameObject("defenser").AddComponent<GameEnemy>();
        dummy.OnSerialize(true, null, new JSDocument.JSNode("defenser", "{\"card\":1,\"level\":1,\"star\":1}"));
        map.defenser = dummy;
        mapObject.SetActive(true);

        GameObject root = Resources.Placeholder("UIFactory");
        root.SetActive(false);
        UIFactory factory = root.AddComponent<UIFactory>();
        factory.uplvpanel.gameObject.SetActive(false);
        factory.evolovepanel.gameObject.SetActive(false);
        factory.equippanel.gameObject.SetActive(false);
        factory.robotskill.gameObject.SetActive(false);
        factory.intrpanel.SetActive(false);
        root.SetActive(true);
    }
}
