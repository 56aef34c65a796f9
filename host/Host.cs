// The example host: plays Unity's part for the game's start scene, then runs the frames until the game quits.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using UnityEngine;

/// <summary>
/// Settings, as "--name value" arguments or GAME_NAME environment variables: data-path (the
/// persistent data folder), master (the update server's address, http://127.0.0.1:8080), version
/// (the client version, 1.0.0). The player's taps and typing come from standard input, one
/// command a line (see Commands); the end of the input ends the host.
/// </summary>
public static class Host
{
    static string Setting(string[] args, string name, string dfV)
    {
        int i = Array.IndexOf(args, "--" + name);
        if (i >= 0 && i + 1 < args.Length)
            return args[i + 1];
        return Environment.GetEnvironmentVariable("GAME_" + name.Replace('-', '_').ToUpperInvariant()) ?? dfV;
    }

    public static void Main(string[] args)
    {
        Application.persistentDataPath = Setting(args, "data-path", Path.Combine(Path.GetTempPath(), "game-data"));
        StartScene(Setting(args, "master", "http://127.0.0.1:8080"), Setting(args, "version", "1.0.0"));
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool ended = false;
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            ended = true;
        });
        reader.IsBackground = true;
        reader.Start();
        Commands commands = new Commands();
        while (!EngineLoop.Quit)
        {
            commands.Step();
            if (commands.Ready)
            {
                string line;
                if (lines.TryDequeue(out line))
                {
                    commands.Apply(line, Console.Out);
                }
                else if (Volatile.Read(ref ended) && lines.IsEmpty)
                {
                    break;
                }
            }
            Thread.Sleep((int)(EngineLoop.FrameTime * 1000));
        }
    }

    /// <summary>
    /// The start scene holds the Engine with its inspector values; the scene "Main", which the
    /// Engine loads, holds the UIManager with its Root and a prefab at each index of UIList.
    /// </summary>
    public static Engine StartScene(string masterAddress, string version)
    {
        EngineLoop.LevelLoader = LoadLevel;
        // The prefab table: the length of each inspector array that the placeholders fill, or the
        // GameObject field whose object holds a field's placeholder.
        string table = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "prefabs.json"));
        foreach (KeyValuePair<string, JsonElement> entry in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(table))
        {
            if (entry.Value.ValueKind == JsonValueKind.String)
            {
                Resources.PrefabParents[entry.Key] = entry.Value.GetString();
            }
            else
            {
                Resources.PrefabArrays[entry.Key] = entry.Value.GetInt32();
            }
        }
        // The waiting screen's prefab is saved hidden; UIWaiting.Show shows it.
        ((GameObject)Resources.Load("UIWaiting")).SetActive(false);
        // So are the activity dungeons' difficulty panel, shown by a dungeon's row, and the super
        // mirror's bless, rule and drop popups.
        ((GameObject)Resources.Load("UICarbonPanel")).GetComponent<UICarbon>().popdifpanel.gameObject.SetActive(false);
        UISuperMirrorPanel mirror = ((GameObject)Resources.Load("UISuperMirrorPanel")).GetComponent<UISuperMirrorPanel>();
        mirror.popblesspanel.gameObject.SetActive(false);
        mirror.poprulepanel.gameObject.SetActive(false);
        mirror.bubble.SetActive(false);
        // And the rule popups of the lucky draw, the crystals and the real-time arena.
        ((GameObject)Resources.Load("UILuckyPrizePanel")).GetComponent<UILuckyPrizePanel>().rulepanel.gameObject.SetActive(false);
        ((GameObject)Resources.Load("UIDiamondSystemPanel")).GetComponent<UIDiamondSystemPanel>().rulepanel.gameObject.SetActive(false);
        ((GameObject)Resources.Load("UIList" + UIList.PageGroup)).GetComponent<UIPanelGroup>().panelArena2Rule.gameObject.SetActive(false);
        // And the world boss's detail bubble, shown by a rank row.
        ((GameObject)Resources.Load("UIWorldBoss")).GetComponent<UIWorldBoss>().detailbub.gameObject.SetActive(false);
        // The chapter screen's gates are numbered 1..n in its prefab (NewCallGate.index).
        NewCallGate[] gates = ((GameObject)Resources.Load("UIFighting")).GetComponent<UIFighting>().gateObj;
        for (int i = 0; i < gates.Length; i++)
        {
            gates[i].index = i + 1;
        }
        Engine engine = new GameObject("Engine").AddComponent<Engine>();
        engine.masterAddress = masterAddress;
        engine.ClientVersion = version;
        BattleScene.Prefabs(engine);
        return engine;
    }

    static void LoadLevel(string name)
    {
        if (name == "Main" || name == "Factory")
        {
            // Both scenes hold the robot model viewer that the handbook, super evolution and
            // RobotComparison use.
            Resources.Placeholder("UIActorModle").AddComponent<UIActorModle>();
        }
        if (name == "Factory")
        {
            FactoryScene.Load();
            return;
        }
        if (name != "Main")
        {
            BattleScene.Load(name);
            return;
        }
        // The SDK listener (AnySDK's callbacks, the back key) lives in the scene too.
        new GameObject("SDK").AddComponent<SDK>();
        UIManager ui = Resources.Placeholder("UIManager").AddComponent<UIManager>();
        ui.UIList = new GameObject[38];
        for (int i = 0; i < ui.UIList.Length; i++)
        {
            ui.UIList[i] = (GameObject)Resources.Load("UIList" + i);
        }
        // The main menu moves aside under popups.
        ui.UIList[3].GetComponent<UIMainPanelMove>();
        // The login's notice panel is saved hidden: Login shows it once the notice has come.
        ui.UIList[2].GetComponent<Login>().attentionpanel.gameObject.SetActive(false);
    }
}
