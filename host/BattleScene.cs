// The example host's battle scenes: what a battle map's scene holds, and the battle's prefabs.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A battle map's scene (the level's static_map) holds the main camera, looking down on the map
/// along CameraControl's offset, and the Terrain under the map that taps hit. The prefabs that
/// GameMap.Start instantiates hold the Level (LevelManager) and the battle panels under a UIRoot
/// (UILevel); Engine.ObjectList holds the map's prefab, whose grid markers the placeholders fill.
/// </summary>
public static class BattleScene
{
    static readonly Type[] Panels = { typeof(UIPanelHUD), typeof(UIPanelBattler), typeof(UIPanelAction), typeof(UIPanelSkillList), typeof(UIPanelAutoBattlers), typeof(UIPanelBattleSuccess), typeof(UIPanelBattleFailed), typeof(UIPanelDialog), typeof(UIPanelBattleVideo), typeof(UITunAnim) };

    /// <summary>
    /// Gives the battle's prefabs their components, once the start scene is made.
    /// </summary>
    public static void Prefabs(Engine engine)
    {
        ((GameObject)Resources.Load("LevelManager")).GetComponent<Level>();
        GameObject ui = (GameObject)Resources.Load("UILevel");
        ui.GetComponent<UIRoot>();
        foreach (Type panel in Panels)
        {
            ui.transform.Find(panel.Name).GetComponent(panel);
        }
        GameObject map = (GameObject)Resources.Load("GameMapFB");
        map.GetComponent<GameMapFB>();
        // The defense and real-time arena maps are hand-played too, with the same markers, and so
        // are the activity dungeons' and the super mirror's.
        GameObject defense = (GameObject)Resources.Load("GameMapDefense");
        defense.GetComponent<GameMapDefense>();
        GameObject arena2 = (GameObject)Resources.Load("GameMapArena2");
        arena2.GetComponent<GameMapArena2>();
        GameObject activity = (GameObject)Resources.Load("GameMapActivity");
        activity.GetComponent<GameMapActivity>();
        GameObject mirror = (GameObject)Resources.Load("GameMapMirrorLevel");
        mirror.GetComponent<GameMapMirrorLevel>();
        engine.ObjectList = new GameObject[] { map, defense, arena2, activity, mirror };
        // The level-up popup's root is the parent of its LevelupControl, which Close destroys.
        ((GameObject)Resources.Load("UILevelUp")).transform.Find("LevelUp").GetComponent<LevelupControl>();
    }

    /// <summary>
    /// The scene of a battle map: the main camera and the terrain.
    /// </summary>
    public static void Load(string name)
    {
        GameObject camera = Resources.Placeholder("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 5f;
        CameraControl control = camera.AddComponent<CameraControl>();
        camera.transform.rotation = Quaternion.LookRotation(control.offset * -1f);
        camera.transform.position = new Vector3(4f, 0f, 4f) + control.offset;
        Resources.Placeholder("Terrain").AddComponent<Terrain>();
    }

    /// <summary>
    /// A battle is busy while an action plays, while the camera still follows its target, and on
    /// the other side's turn while both sides stand; not while the map is paused, where a dialog
    /// (the defense's between waves) waits for a tap, nor once the result panel shows (a battle
    /// that the other player's leaving ended on his turn).
    /// </summary>
    public static bool Busy
    {
        get
        {
            GameMapHand map = GameMap.Instance as GameMapHand;
            if (map == null || map.LocalPlayerGroup == null || map.pause)
                return false;
            if (UIPanelBattleSuccess.Instance != null && UIPanelBattleSuccess.Instance.gameObject.activeSelf
                || UIPanelBattleFailed.Instance != null && UIPanelBattleFailed.Instance.gameObject.activeSelf)
                return false;
            CameraControl control = CameraControl.Instance;
            if (control != null && control.targetActor != null && (control.transform.position - control.targetActor.transform.position - control.offset).magnitude > 0.01f)
                return true;
            bool player = false, enemy = false;
            foreach (GameBattler b in Battlers(map))
            {
                if (b.hp > 0)
                {
                    player |= b.group == map.LocalPlayerGroup;
                    enemy |= b.group != map.LocalPlayerGroup;
                }
            }
            return map.IsPlayAction() || map.actions.Count > 0 || (map.PlayCamp != map.LocalPlayerGroup.id && player && enemy);
        }
    }

    static GameBattler[] Battlers(GameMap map)
    {
        return map.aStar.actors.FindAll(a => a is GameBattler).ConvertAll(a => (GameBattler)a).ToArray();
    }

    /// <summary>
    /// The screen point over the middle of a cell, where a tap selects what stands on it.
    /// </summary>
    public static Vector2 ScreenPoint(int x, int y)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(GameMap.Instance.GetPosition(x, y));
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// In a battle: each battler's side, name, HP, cell and the screen point to tap it, and how far
    /// apart the cells are on the screen.
    /// </summary>
    public static void Show(TextWriter output)
    {
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map == null || map.LocalPlayerGroup == null || Camera.main == null)
            return;
        foreach (GameBattler b in Battlers(map))
        {
            Vector2 p = ScreenPoint(b.x, b.y);
            output.WriteLine("battler {0} {1} HP {2}/{3} cell {4},{5} tap {6:0} {7:0}", b.group == map.LocalPlayerGroup ? "player" : "enemy", b.name(), b.hp, b.maxhp(), b.x, b.y, p.x, p.y);
        }
        Vector2 origin = ScreenPoint(1, 1), right = ScreenPoint(2, 1) - origin, up = ScreenPoint(1, 2) - origin;
        output.WriteLine("grid {0}x{1}: cell 1,1 at {2:0} {3:0}; each x adds {4:0} {5:0}, each y adds {6:0} {7:0}; {8}'s turn", map.aStar.width, map.aStar.height, origin.x, origin.y, right.x, right.y, up.x, up.y, map.PlayCamp == map.LocalPlayerGroup.id ? "player" : "enemy");
    }
}
