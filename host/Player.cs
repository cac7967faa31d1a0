// The example that does Unity's part for the scripts in src/: it reads the settings, starts the
// content server stand-in the http_proxy setting points at, builds the scenes from their files
// (MainApp is build index 0, SlamScene 1) and runs the frame loop in real time.
using System;
using System.IO;
using System.Linq;
using Stubs;
using Stubs.Server;

public static class Player
{
    public static readonly string[] SceneNames = { "MainApp", "SlamScene" };

    public static void RegisterScenes()
    {
        foreach (var name in SceneNames)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".scene");
            Engine.AddScene(name, () => PrefabText.ParseScene(File.ReadAllText(file)));
        }
    }

    /// <summary>Loads key=value settings; relative paths in them are taken from the file's folder.</summary>
    public static void LoadSettings(string file)
    {
        Settings.Load(file);
        var dir = Path.GetDirectoryName(Path.GetFullPath(file));
        foreach (var key in new[] { "persistent_data_path", "streaming_assets_path", "server_root", "camera_frame" })
        {
            var v = Settings.Get(key);
            if (!string.IsNullOrEmpty(v) && !Path.IsPathRooted(v)) Settings.Set(key, Path.GetFullPath(Path.Combine(dir, v)));
        }
    }

    /// <summary>Starts the server stand-in on the port of http_proxy, or on a free port it then names in http_proxy.</summary>
    public static ContentServer StartServer(string root)
    {
        var proxy = Environment.GetEnvironmentVariable("http_proxy");
        int port = string.IsNullOrEmpty(proxy) ? 0 : new Uri(proxy).Port;
        var server = new ContentServer(root, port);
        if (string.IsNullOrEmpty(proxy)) Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        return server;
    }

    public static int Main(string[] args)
    {
        var settings = args.Length > 0 ? args[0] : FindUp(Path.Combine("stubs", "settings.ini"));
        LoadSettings(settings);
        using (var server = StartServer(Settings.Get("server_root")))
        {
            RegisterScenes();
            Engine.LoadScene("MainApp");
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = Settings.GetInt("frames", 300); i > 0 && !Engine.QuitRequested; i--)
            {
                Engine.Frame();
                var ahead = Engine.Now - clock.Elapsed.TotalSeconds;
                if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            Console.WriteLine("-- " + Engine.FrameCount + " frames, " + server.Requests.Count + " requests, " + Engine.Errors.Count + " errors");
            Environment.Exit(Engine.Errors.Count == 0 ? 0 : 1);
        }
        return 0;
    }

    static string FindUp(string relative)
    {
        for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, relative))) return Path.Combine(dir.FullName, relative);
        throw new FileNotFoundException(relative);
    }
}
