/*
 * Runs a Lua script through xLua and forwards the MonoBehaviour lifecycle into it. Callers
 * register named GameObjects with AddTargetObj, then call loadLuaFileLogicl. That method creates a
 * Lua environment and exposes those objects and this component, as self, in a per-script table. It
 * then runs the script file from persistent storage and calls the script's start function. Update
 * ticks the environment and calls the script's update each frame. RestLua calls ondestroy,
 * disposes everything and clears the registered objects. AddResoundList loads an audio file from
 * storage onto a named GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System.IO;
using System.Text;

[System.Serializable]
public class InLuaJection
{
    //要传入到lua中的对象名字
    public string obj_name;
    public GameObject obj_value;
}

/// <summary>
/// 1 配置好需要的加载东西的路径和名称
/// 2 传递进去所有需要的注册对象
/// 3 LUA中开始执行
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public class XluaSingler : MonoBehaviour
{
    /// <summary>
    /// Objects in this list when a script loads become names in its table under obj_name; RestLua
    /// clears the list.
    /// </summary>
    public List<InLuaJection> _inluaJection = new List<InLuaJection>();

    private static XluaSingler instance;

    private LuaEnv luaEnv;

    //C#中的三个方法注册

    //start
    private Action luaStart;

    //update
    private Action luaUpdate;

    //ondestroy
    private Action luaOnDestory;

    /// <summary>
    /// This table belongs to luaEnv, so it is disposed before luaEnv in both RestLua and OnDestroy.
    /// </summary>
    private LuaTable scriptEnv;

    /// <summary>
    /// Folder under persistentDataPath that holds the sound files for LoadSoundClip.
    /// </summary>
    public string _MainDirName;

    public static XluaSingler Instance
    {
        get { return instance; }
    }

    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (luaEnv != null)
        {
            // Tick lets xLua run its periodic cleanup of objects passed between Lua and C#.
            luaEnv.Tick();
        }

        if (luaUpdate != null)
        {
            luaUpdate();
        }
    }

    //添加LUA中需要执行的对象 例如：Button，Text，GameObject
    public void AddTargetObj(InLuaJection value)
    {
        Debug.LogFormat("===== Add target name is {0}", value.obj_name);
        _inluaJection.Add(value);
    }

    /// <summary>
    /// 卸载所有的对象
    /// </summary>
    public void ReMoveTargetObj()
    {
        _inluaJection.Clear();
    }

    /// <summary>
    /// 下次就下进去的时候回调了
    /// </summary>
    public void RestLua()
    {
        //执行退出撤销
        if (luaOnDestory != null)
        {
            luaOnDestory();
        }

        // Disposed before luaEnv, because the table lives inside that environment.
        if (scriptEnv != null)
        {
            scriptEnv.Dispose();
        }

        scriptEnv = null;

        luaStart = null;
        luaUpdate = null;
        luaOnDestory = null;

        if (luaEnv != null)
        {
            luaEnv.Dispose();
        }
        luaEnv = null;

        //停止所有协程
        StopAllCoroutines();

        _inluaJection.Clear();
    }

    public void loadLuaFileLogicl(string luaFileName)
    {
        luaEnv = new LuaEnv();
        // 为脚本建立独立环境，通过元表的__index回落到全局表
        scriptEnv = luaEnv.NewTable();
        LuaTable meta = luaEnv.NewTable();
        meta.Set("__index", luaEnv.Global);
        scriptEnv.SetMetaTable(meta);
        meta.Dispose();

        //注册全局传进去
        scriptEnv.Set<string, XluaSingler>("self", this);

        //执行设置所有需要注册的对象
        if (_inluaJection.Count > 0)
        {
            foreach (var infor in _inluaJection)
            {
                Debug.LogFormat("name {0}", infor.obj_name);

                // Duplicate obj_name entries overwrite each other, so the last one registered
                // wins.
                scriptEnv.Set<string, GameObject>(infor.obj_name, infor.obj_value);
            }
        }

        byte[] fileData = CustomLoaderMethod(luaFileName);

        // A missing lua file runs as an empty script.
        var luaText = Encoding.UTF8.GetString(fileData ?? new byte[0]);

        Debug.LogFormat("!!!!! lua value = {0}", luaText);
        //执行lua代码文本，之后取出其中的start、update、ondestroy函数
        luaEnv.DoString(luaText, "XluaSingler", scriptEnv);

        // Any of start, update or ondestroy may be absent. The delegate is then null, and that
        // hook is skipped.
        scriptEnv.Get("start", out luaStart);
        scriptEnv.Get("update", out luaUpdate);
        scriptEnv.Get("ondestroy", out luaOnDestory);

        if (luaStart != null)
        {
            luaStart();
        }
    }

    public void AddResoundList(string Goname, string fileName)
    {
        // The coroutine reads both fields before it first yields, so a later call does not change
        // a load already in flight.
        soundsGoName = Goname;
        musicfileName = fileName;
        StartCoroutine("LoadSoundClip");
    }

    private string soundsGoName;
    private string musicfileName;

    private IEnumerator LoadSoundClip()
    {
        string path = "file://" + Application.persistentDataPath + "/" + _MainDirName + "/" + musicfileName;
        // Read before the wait, as a second call overwrites the field.
        string goName = soundsGoName;

        WWW wwwRes = new WWW(path);
        yield return wwwRes;

        // GameObject.Find only finds active objects, and each call adds one more AudioSource to
        // the object it finds.
        GameObject soundObj = GameObject.Find(goName);

        AudioSource source = soundObj.AddComponent<AudioSource>();

        source.clip = wwwRes.GetAudioClip();

		wwwRes.Dispose();
    }

    byte[] CustomLoaderMethod(string filename)
    {
        // Looks for a folder named after the script holding a file of the same name, so "intro"
        // resolves to persistentDataPath/intro/intro.lua. Returns null if that file is absent.
        filename = Application.persistentDataPath + "/" + filename + "/" + filename + ".lua";

        Debug.LogFormat("Custom file path is {0}", filename);

        if (File.Exists(filename))
        {
            return File.ReadAllBytes(filename);
        }
        return null;
    }

    /// <summary>
    /// Same teardown as RestLua, except that the script's ondestroy is not called and the
    /// registered objects are kept.
    /// </summary>
    void OnDestroy()
    {
        if (scriptEnv != null)
        {
            scriptEnv.Dispose();
        }

        luaStart = null;
        luaUpdate = null;
        luaOnDestory = null;

        if (luaEnv != null)
        {
            luaEnv.Dispose();
        }
    }
}
