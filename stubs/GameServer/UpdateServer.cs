// Stand-in for the game's update server: the server list, the notice and the data files over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Answers GetServerList, GetNotice, Android/crc.txt (made from the folder on each request) and
/// Android/&lt;file&gt; (the folder's files).
/// </summary>
public class UpdateServer
{
    public config_server_list ServerList;
    public string Notice = string.Empty;
    public readonly int Port;
    readonly string folder;
    readonly HttpListener listener = new HttpListener();

    public UpdateServer(int port, string folder, config_server_list serverList)
    {
        Port = port != 0 ? port : FreePort();
        this.folder = Path.GetFullPath(folder);
        ServerList = serverList;
        listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>
    /// A list of one open server: the game server on this machine.
    /// </summary>
    public static config_server_list LocalServer(int gamePort, string version)
    {
        config_server server = new config_server();
        server.id = 1;
        server.name = "Local";
        server.ip = "127.0.0.1";
        server.port = gamePort;
        server.state = 1;
        server.maxconnections = 1000;
        server.version = version;
        config_server_list list = new config_server_list();
        list.recommend = new config_server[] { server };
        list.common = new config_server[0];
        return list;
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext c;
            try
            {
                c = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/');
            byte[] body = Answer(path);
            Console.WriteLine("http {0} {1}", c.Request.Url.PathAndQuery, body == null ? 404 : 200);
            c.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                c.Response.OutputStream.Write(body, 0, body.Length);
            }
            c.Response.Close();
        }
    }

    byte[] Answer(string path)
    {
        if (path == "GetServerList")
            return Encoding.UTF8.GetBytes(fastJSON.JSON.ToJSON(ServerList));
        if (path == "GetNotice")
            return Encoding.UTF8.GetBytes(Notice);
        if (path == "Android/crc.txt")
            return Encoding.UTF8.GetBytes(fastJSON.JSON.ToJSON(FileList()));
        if (path.StartsWith("Android/") && !path.Contains(".."))
        {
            string file = Path.Combine(folder, path.Substring("Android/".Length));
            if (File.Exists(file))
                return File.ReadAllBytes(file);
        }
        return null;
    }

    ServerFileList FileList()
    {
        List<UpdateFileInfo> files = new List<UpdateFileInfo>();
        foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
        {
            byte[] data = File.ReadAllBytes(file);
            UpdateFileInfo info = new UpdateFileInfo();
            info.name = Path.GetRelativePath(folder, file).Replace('\\', '/');
            info.crc = DataBundle.Crc32(data);
            info.size = data.Length;
            files.Add(info);
        }
        ServerFileList list = new ServerFileList();
        list.filehash = files.ToArray();
        return list;
    }
}
