/*
 * Tests for the Lua hotfix path of the AR app. ServeLua publishes the cubedev manifest and its
 * files on the hotfix host, and a download writes them under App.Persistent/cubedev. The tests
 * then check how that content is used: which files the manifest makes it fetch, keep or delete,
 * how the script runs its start, update and ondestroy hooks, and that a name climbing out of the
 * data folder is refused. Sync performs one full download and then resets the Lua state and the
 * instance objects, so one test can run several downloads in a row.
 */
using System;
using System.IO;
using System.Linq;
using GarlaLia;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class LuaTests
{
    /// <summary>
    /// start registers click.wav for the model root and its body child and logs the directory and
    /// model name, which the first test waits for. update renames cube_ui each frame with a running
    /// count, and ondestroy logs once when the Lua state is torn down.
    /// </summary>
    const string Script = @"
count = 0
function start()
    self._MainDirName = 'cubedev'
    self:AddResoundList('cube_model_model', 'click.wav')
    self:AddResoundList('cube_model_model/body', 'click.wav')
    CS.UnityEngine.Debug.Log('lua 开始 ' .. self._MainDirName .. ' ' .. cube_model_model.name)
end
function update()
    count = count + 1
    cube_ui.name = 'cube_ui_' .. count
end
function ondestroy()
    CS.UnityEngine.Debug.Log('lua ondestroy')
end
";

    /// <summary>
    /// The JSON is built by plain concatenation with no escaping, so no argument may contain a
    /// quote or a backslash. Field order name, time, type, data is what the Replace calls later in
    /// this file match against.
    /// </summary>
    static string Entry(string name, string time, string type, string data)
    {
        return "{\"name\":\"" + name + "\",\"time\":\"" + time + "\",\"type\":\"" + type + "\",\"data\":\"" + data + "\"}";
    }
    /// <summary>
    /// Wraps entries in an object whose DirectionName is cubedev and whose array is
    /// FileListAndroid. The array close followed by the object close is the "]}" tail that later
    /// edits splice extra entries into.
    /// </summary>
    public static string Manifest(params string[] entries) { return "{\"DirectionName\":\"cubedev\",\"FileListAndroid\":[" + string.Join(",", entries) + "]}"; }
    /// <summary>
    /// Every entry has time "1". A test marks an entry as changed by raising its time to "2".
    /// </summary>
    public static readonly string[] Entries =
    {
        Entry("cube_model", "1", "unity3d", "model"), Entry("cube_ui", "1", "unity3d", "ui"),
        Entry("cubedev.dat", "1", "Vuforiadat", ""), Entry("click.wav", "1", "wav", ""), Entry("cubedev.lua", "1", "lua", ""),
    };

    static byte[] Wav(float seconds)
    {
        // Builds a silent 8 kHz mono 16-bit PCM WAV. For 0.5 s that gives 4000 samples, 8000 data
        // bytes and a RIFF size of 36 + 8000 = 8036, with a byte rate of 16000 and a block align
        // of 2, so the loaded clip is 0.5 s long.
        int samples = (int)(8000 * seconds);
        var ms = new MemoryStream(); var w = new BinaryWriter(ms);
        w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data".ToCharArray()); w.Write(samples * 2); w.Write(new byte[samples * 2]);
        return ms.ToArray();
    }

    /// <summary>Serves the hotfix content of Lua id cubedev: manifest, bundles, dataset, sound and script.</summary>
    internal static void ServeLua(string manifest, string script = Script)
    {
        // Each bundle is served under name_unity3d_android but is expected locally as
        // name.unity3d. The xml has no manifest entry of its own and is fetched beside the dat.
        App.Serve("hotfix.example/cubedev/cubedev.json", manifest);
        App.Serve("hotfix.example/cubedev/cube_model_unity3d_android", "bundle cube_model\n== cube_model\n.\nbody | MeshRenderer size=(1,1,1)\n");
        App.Serve("hotfix.example/cubedev/cube_ui_unity3d_android", "bundle cube_ui\n== cube_ui\n.\nlabel | Text\n");
        App.Serve("hotfix.example/cubedev/cubedev.dat", "dat");
        App.Serve("hotfix.example/cubedev/cubedev.xml", "<QCARConfig><Tracking><ImageTarget name=\"cubedev\" size=\"1 1\"/></Tracking></QCARConfig>");
        App.Serve("hotfix.example/cubedev/click.wav", Wav(0.5f));
        App.Serve("hotfix.example/cubedev/cubedev.lua", script);
    }

    /// <summary>
    /// Local path of a downloaded file, App.Persistent/cubedev/name.
    /// </summary>
    public static string Local(string name) { return Path.Combine(App.Persistent, "cubedev", name); }

    [Fact]
    public void LuaIdDownloadsItsContentRunsTheScriptEachFrameAndScanResetsIt()
    {
        App.Start();
        App.OpenAR();
        ServeLua(Manifest(Entries));
        // Pressing P in the AR view starts the cubedev download that the following waits depend
        // on.
        Engine.PressKey(KeyCode.P);
        Assert.True(App.Run(() => File.Exists(Local("cubedev.json"))));
        Assert.True(Engine.Logged("lua 开始 cubedev cube_model_model"));
        // The default MoonSharp loader must read scripts from the file system, where cubedev.lua
        // was saved.
        Assert.IsType<MoonSharp.Interpreter.Loaders.FileSystemScriptLoader>(MoonSharp.Interpreter.Script.DefaultOptions.ScriptLoader);
        var model = GloabalDataManager.instance_Qr_Track_GO;
        Assert.True(model.activeSelf);
        Assert.NotNull(model.GetComponent<ShowModleController>());
        var ui = GloabalDataManager.instance_Lua_UI_GO;
        Assert.Same(GameObject.Find("UIRoot").transform, ui.transform.parent);
        Assert.True(ui.activeSelf);
        foreach (var f in new[] { "cube_model.unity3d", "cube_ui.unity3d", "cubedev.dat", "cubedev.xml", "click.wav", "cubedev.lua" })
            Assert.True(File.Exists(Local(f)), f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ImageTargetBehaviour>(), t => t.TrackableName == "cubedev" && t.GetComponent<TrackImageListenner>() != null);
        // The sound sources are added after the script registers them, so each check polls instead
        // of asserting at once.
        Assert.True(App.Run(() => model.GetComponent<AudioSource>() != null));
        Assert.Equal(0.5f, model.GetComponent<AudioSource>().clip.length, 3);
        Assert.True(App.Run(() => model.transform.Find("body").GetComponent<AudioSource>() != null));

        Engine.Frame();
        // The counter already advanced during the earlier frames, so its current value is read
        // before three more frames. For example, cube_ui_5 must then become cube_ui_8.
        int n = int.Parse(ui.name.Substring("cube_ui_".Length));
        Engine.Frames(3);
        Assert.Equal("cube_ui_" + (n + 3), ui.name);

        // The scan button tears down the Lua state, which runs ondestroy. Two frames later no
        // injections may remain.
        App.Page<ARUIPageView>().transform.Find("SCAN_BTN").GetComponent<Button>().onClick.Invoke();
        Assert.True(Engine.Logged("lua ondestroy"));
        Engine.Frames(2);
        Assert.Empty(XluaSingler.Instance._inluaJection);
        Assert.Empty(App.Errors);
    }

    /// <summary>
    /// Counts requests for one file under the cubedev folder. The trailing "?" assumes every
    /// download URL carries a query string.
    /// </summary>
    static int Requests(string file) { return App.Server.Requests.Count(r => r.StartsWith("http://hotfix.example/cubedev/" + file + "?")); }

    /// <summary>Runs the Lua download for cubedev to its end (the manifest saved again).</summary>
    static void Sync()
    {
        var manifest = Local("cubedev.json");
        // With no manifest yet, MinValue makes any first write count as finished.
        var before = File.Exists(manifest) ? File.GetLastWriteTimeUtc(manifest) : DateTime.MinValue;
        DownLoadManager.Instance.DownLoadForLua(new UrlLuaInfo("cubedev"));
        // The manifest is rewritten last, so a changed write time marks the end of the run.
        Assert.True(App.Run(() => File.Exists(manifest) && File.GetLastWriteTimeUtc(manifest) != before));
        // Resetting Lua and destroying the instance objects lets the next Sync start from a clean
        // scene.
        XluaSingler.Instance.RestLua();
        DownLoadManager.Instance.DestoryInstanceGameObject();
    }

    [Fact]
    public void ManifestFetchesChangedAndNewFilesReusesUnchangedOnesAndDeletesDroppedOnes()
    {
        App.Start();
        ServeLua(Manifest(Entries));
        Sync();
        App.Server.ClearRequests();

        // Only the script's time goes from 1 to 2. The counts below then expect one new fetch of
        // it and none for the unchanged bundle or sound.
        var changed = Entries.Select(e => e.Replace("\"cubedev.lua\",\"time\":\"1\"", "\"cubedev.lua\",\"time\":\"2\"")).ToArray();
        ServeLua(Manifest(changed));
        Sync();
        Assert.Equal(1, Requests("cubedev.lua"));
        Assert.Equal(0, Requests("cube_model_unity3d_android"));
        Assert.Equal(0, Requests("click.wav"));

        File.WriteAllText(Local("old.txt"), "old");
        var local = File.ReadAllText(Local("cubedev.json"));
        // Adds old.txt to the saved local manifest only, so the next run sees an entry the server
        // no longer lists and deletes its file.
        File.WriteAllText(Local("cubedev.json"), local.Replace("]}", "," + Entry("old.txt", "1", "txt", "") + "]}"));
        ServeLua(Manifest(changed));
        Sync();
        Assert.False(File.Exists(Local("old.txt")));
        Assert.True(File.Exists(Local("cubedev.lua")));

        File.WriteAllText(Local("old.txt"), "old");
        File.WriteAllText(Local("cubedev.json"), File.ReadAllText(Local("cubedev.json")).Replace("]}", "," + Entry("old.txt", "1", "txt", "") + "]}"));
        // Combines both cases in one run: new.txt is listed only on the server and old.txt only
        // locally, so one file is fetched and the other removed.
        changed = changed.Concat(new[] { Entry("new.txt", "1", "txt", "") }).ToArray();
        ServeLua(Manifest(changed));
        App.Serve("hotfix.example/cubedev/new.txt", "new");
        Sync();
        Assert.True(File.Exists(Local("new.txt")));
        Assert.False(File.Exists(Local("old.txt")));
        Assert.Empty(App.Errors);

        // a dataset whose xml fails is fetched again on the next run
        changed = changed.Select(e => e.Replace("\"cubedev.dat\",\"time\":\"1\"", "\"cubedev.dat\",\"time\":\"2\"")).ToArray();
        ServeLua(Manifest(changed));
        // Removing the xml from the served folder makes the dataset fetch fail. The wait below
        // therefore uses the script's start log instead of the manifest timestamp.
        File.Delete(Path.Combine(App.Dir, "server", "hotfix.example", "cubedev", "cubedev.xml"));
        Engine.ClearLogs();
        DownLoadManager.Instance.DownLoadForLua(new UrlLuaInfo("cubedev"));
        Assert.True(App.Run(() => Engine.Logged("lua 开始")));
        Engine.Frames(2);
        XluaSingler.Instance.RestLua();
        DownLoadManager.Instance.DestoryInstanceGameObject();
        // Serving again restores the xml, and the next Sync has to fetch it even though the
        // manifest is unchanged since the failed run.
        ServeLua(Manifest(changed));
        Sync();
        Assert.True(File.Exists(Local("cubedev.xml")));
    }

    [Fact]
    public void AnEntryWhoseNameLeavesTheDataFolderIsSkipped()
    {
        App.Start();
        // The escaping entry is listed with every normal file. escape.txt is also served at the
        // host root, so a traversal would succeed if the name were not checked.
        ServeLua(Manifest(Entries.Concat(new[] { Entry("../../escape.txt", "1", "txt", "") }).ToArray()));
        App.Serve("hotfix.example/escape.txt", "x");
        Sync();
        Assert.True(Engine.Logged("skip file ../../escape.txt in cubedev"));
        Assert.False(File.Exists(Path.Combine(App.Persistent, "..", "escape.txt")));
        // The name is refused before any request is made, not only before the write.
        Assert.Equal(0, App.Server.Requests.Count(r => r.Contains("escape.txt")));
    }
}
