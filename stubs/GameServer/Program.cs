// Stand-in servers of the game: starts the update server (HTTP) and the game server (TCP) on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

/// <summary>
/// Settings, as "--name value" arguments or GAMESERVER_NAME environment variables:
/// http-port (8080), game-port (9100), data (the tables folder, ./data), files (the folder served
/// under Android/, where Data.unity3d is packed from data), version (the client version the
/// server list asks for, 1.0.0), stock (what a new role starts with, item id:count pairs,
/// 1:100000,2:10000: gold and diamonds). Standard input takes the operators' commands.
/// </summary>
public static class Program
{
    static string Setting(string[] args, string name, string dfV)
    {
        int i = Array.IndexOf(args, "--" + name);
        if (i >= 0 && i + 1 < args.Length)
            return args[i + 1];
        return Environment.GetEnvironmentVariable("GAMESERVER_" + name.Replace('-', '_').ToUpperInvariant()) ?? dfV;
    }

    public static void Main(string[] args)
    {
        string data = Setting(args, "data", "data");
        string files = Setting(args, "files", Path.Combine(Path.GetTempPath(), "gameserver-files"));
        DataBundle.Pack(data, Path.Combine(files, "Data.unity3d"));

        GameServer game = new GameServer(int.Parse(Setting(args, "game-port", "9100")), data);
        game.builder.Stock = PlayerBuilder.ParseStock(Setting(args, "stock", "1:100000,2:10000"));
        UpdateServer update = new UpdateServer(int.Parse(Setting(args, "http-port", "8080")), files, UpdateServer.LocalServer(game.Port, Setting(args, "version", "1.0.0")));
        Console.WriteLine("update server http://127.0.0.1:{0}, game server 127.0.0.1:{1}", update.Port, game.Port);
        // The operators' commands, one a line (see SocialRequests.Command).
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            lock (game.accounts)
            {
                Console.WriteLine(SocialRequests.Command(game, line, update));
            }
        }
        Thread.Sleep(Timeout.Infinite);
    }
}
