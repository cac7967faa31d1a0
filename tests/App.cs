// Test helper: a fresh start of the program for each test, as a new process would have it (the
// engine, the app's static state, settings, a data folder), and the content server stand-in
// serving files the test writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using Stubs.Server;
using TinyTeam.UI;
using UnityEngine;

static class App
{
    static ContentServer s_Server;
    public static string Dir;
    public static ContentServer Server { get { return s_Server; } }
    public static string Persistent { get { return Application.persistentDataPath; } }
    public static string CacheFolder { get { return Path.Combine(Path.GetDirectoryName(Persistent), "UnityCache"); } }

    /// <summary>Resets everything and sets the settings the start needs; the scene is not loaded yet.</summary>
    public static void Fresh()
    {
        if (ARManager.Instance != null) ARManager.Instance.AbortDecodeQR();
        Engine.Reset();
        Engine.Echo = Environment.GetEnvironmentVariable("ENGINE_ECHO") == "1";
        ResetAppStatics();
        Dir = Path.Combine(Path.GetTempPath(), "app-tests", Guid.NewGuid().ToString("N"));
        Settings.Clear();
        Settings.Set("persistent_data_path", Path.Combine(Dir, "storage/emulated/0/Android/data/com.app/files"));
        Settings.Set("streaming_assets_path", Path.Combine(Dir, "StreamingAssets"));
        Settings.Set("version", "1.0");
        Settings.Set("battery", "0.5");
        Settings.Set("frame_time", "0.02");
        if (s_Server == null) s_Server = Player.StartServer(Path.Combine(Dir, "server"));
        s_Server.Root = Path.Combine(Dir, "server");
        s_Server.ClearRequests();
        Serve("updates.example/AppVersion.xml", "<version><versionNumber>1.0</versionNumber><androidUrl>http://updates.example/app.apk</androidUrl></version>");
        Serve("res.example/VersionMD5_android.xml", "<files></files>");
        Serve("www.models.example/Model/classifyForAr?content=1&num=0", Catalog(4, 0, 4));
        for (int i = 1; i <= 4; i++) Thumbnail(i);
        Player.RegisterScenes();
    }

    /// <summary>Fresh, then scene MainApp loaded and run until its start has settled (data.xml made).</summary>
    public static void Start()
    {
        Fresh();
        Engine.LoadScene("MainApp");
        Engine.Frames(10);
        Run(() => File.Exists(Path.Combine(Persistent, "data.xml")));
    }

    static List<KeyValuePair<FieldInfo, object>> s_Initial;

    /// <summary>Puts the app's static fields back to the values they had before the first start.</summary>
    static void ResetAppStatics()
    {
        if (s_Initial == null)
        {
            s_Initial = new List<KeyValuePair<FieldInfo, object>>();
            foreach (var t in typeof(MainProgramController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral) s_Initial.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
            }
        }
        foreach (var kv in s_Initial)
            kv.Key.SetValue(null, kv.Value is System.Collections.ICollection ? Activator.CreateInstance(kv.Value.GetType()) : kv.Value);
    }

    public static void Serve(string path, string text) { Serve(path, System.Text.Encoding.UTF8.GetBytes(text)); }
    public static void Serve(string path, byte[] bytes)
    {
        var file = Path.Combine(s_Server.Root, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, bytes);
    }

    /// <summary>Serves the list thumbnail of model m000i.</summary>
    public static void Thumbnail(int i) { Serve(string.Format("models.example/AR/m{0:0000}/QRCode/m{0:0000}_small.png", i), new Texture2D(300, 200).EncodeToPNG()); }

    /// <summary>A catalog page: count, then models first..first+n-1 with ids m0001…</summary>
    public static string Catalog(int count, int first, int n)
    {
        var models = Enumerable.Range(first + 1, n).Select(i => string.Format(
            "{{\"modelLikeCount\":\"{0}\",\"modelviewCount\":\"{1}\",\"modelArQrCodeUrl\":\"http://models.example/AR/m{2:0000}/qr.html\",\"author\":\"author{2}\",\"modelTitle\":\"Model {2}\",\"authorHeadUrl\":\"\",\"modeluuid\":\"uuid-{2:0000}\"}}",
            i * 10, i * 100, i));
        return "{\"count\":" + count + ",\"model\":[" + string.Join(",", models) + "]}";
    }

    /// <summary>Makes the camera see a QR code holding text (the "camera_frame" setting).</summary>
    public static void CameraSeesQr(string text)
    {
        var matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 240, 240);
        var tex = new Texture2D(matrix.Width, matrix.Height);
        for (int y = 0; y < matrix.Height; y++)
            for (int x = 0; x < matrix.Width; x++)
                tex.SetPixel(x, y, matrix[x, y] ? Color.black : Color.white);
        var file = Path.Combine(Dir, "frame-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(file, tex.EncodeToPNG());
        Settings.Set("camera_frame", file);
    }

    /// <summary>Opens the AR page from the bottom navigation, as the user does.</summary>
    public static void OpenAR()
    {
        Page<GarlaLia.NavigationView>().transform.Find("NavigationBar/AR_BTN").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Frames(2);
    }

    /// <summary>Runs frames with real time between them, for the decode thread, until the condition holds.</summary>
    public static bool RunReal(Func<bool> condition, float seconds)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > until) return false;
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
        }
        return true;
    }

    public static bool Run(Func<bool> condition, int maxFrames = 3000) { return Engine.RunUntil(condition, maxFrames); }

    public static T Page<T>() where T : TTUIPage
    {
        return TTUIPage.allPages.TryGetValue(typeof(T).ToString(), out var p) ? (T)p : null;
    }
    public static bool IsOpen<T>() where T : TTUIPage { var p = Page<T>(); return p != null && p.isActive(); }

    public static List<string> Errors { get { return Engine.Errors; } }
}
