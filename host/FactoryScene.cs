// Part of the host: Unity's scene "Factory" (the robot factory), and the robot model viewer of the scene "Main".
using UnityEngine;

/// <summary>
/// What the scripts find in the scene "Factory", as blank placeholders: the object "UIFactory"
/// with its UIFactory, whose tabs and details panel the scene saves hidden (PopPanel opens under
/// it); the UIManager with its Root (PopReplacePanel opens under it); the GameMapFactory that
/// shows the chosen robot, with its target dummy (a battler of the first robot's row). Both scenes
/// hold the model viewer (UIActorModle) that the handbook, super evolution and RobotComparison use.
/// </summary>
public static class FactoryScene
{
    public static void Load(string name)
    {
        if (name == "Main" || name == "Factory")
        {
            Resources.Placeholder("UIActorModle").AddComponent<UIActorModle>();
        }
        if (name != "Factory")
        {
            return;
        }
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
