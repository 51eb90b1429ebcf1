using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: one persistent data folder for the whole run, emptied before each test, and
/// the scene built through player/Scene.cs and run with a fixed frame time.
/// </summary>
public abstract class GameTest
{
    protected const float Frame = 0.1f;
    protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        Directory.CreateDirectory(DataPath);
        // Steam keeps achievements for the whole run; each test starts with none.
        Steamworks.SteamUserStats.ResetAllStats(true);
    }

    private static GameObject root;

    protected static void Start(GameConfigData config = null, bool autoplay = false, bool advertise = false)
    {
        root = Scene.Build(config, autoplay, advertise);
        EngineHost.Step(Frame);
    }

    protected static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 0.0001f; t += Frame) EngineHost.Step(Frame);
    }

    /// <summary>Quits the way the game does and runs the frame that ends it.</summary>
    protected static void Quit()
    {
        GameManager.Instance.ExitGame();
        EngineHost.Step(Frame);
        Assert.True(EngineHost.HasQuit);
    }

    /// <summary>A left click on the button, as the pointer gives it: down, up, then click.</summary>
    protected static void Click(UnityEngine.UI.Button button)
    {
        var pointer = new UnityEngine.EventSystems.PointerEventData(null);
        (button as UnityEngine.EventSystems.IPointerDownHandler)?.OnPointerDown(pointer);
        (button as UnityEngine.EventSystems.IPointerUpHandler)?.OnPointerUp(pointer);
        button.OnPointerClick(pointer);
    }

    /// <summary>Starts, lets the test shape the save through PlayerData, then starts again from it.</summary>
    protected static void StartFrom(Action<SaveFilePayload> shape, GameConfigData config = null)
    {
        Start(config);
        shape(GameManager.PlayerData.GetSaveFilePayload());
        Quit();
        Start(config);
    }

    /// <summary>The character's sprites under its root bone.</summary>
    protected static List<SpriteRenderer> CharacterSprites()
    {
        var bone = Find<Transform>("RootBone");
        return Enumerable.Range(0, bone.childCount).Select(i => bone.GetChild(i).GetComponent<SpriteRenderer>()).Where(s => s != null).ToList();
    }

    protected static string[] SpriteNames() => CharacterSprites().Select(s => s.sprite.name).ToArray();

    /// <summary>The first component of that type in the scene, depth first, on an object of that name if one is given.</summary>
    protected static T Find<T>(string name = null, Transform from = null) where T : Component
    {
        from ??= root.transform;
        var component = name == null || from.gameObject.name == name ? from.GetComponent<T>() : null;
        for (int i = 0; component == null && i < from.childCount; i++) component = Find<T>(name, from.GetChild(i));
        return component;
    }

    protected static T Field<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            if (info != null) return (T)info.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    /// <summary>The shipped config with the demo switched off, as the full game ships it.</summary>
    protected static GameConfigData FullGameConfig() => Config("\"isDemoVersion\": true", "\"isDemoVersion\": false");

    /// <summary>The shipped config with one setting's text replaced.</summary>
    protected static GameConfigData Config(string setting, string replacement)
    {
        var config = ScriptableObject.CreateInstance<GameConfigData>();
        string json = File.ReadAllText(Path.Combine(Resources.Folder, "GameConfigData.json"));
        Assert.Contains(setting, json);
        JsonUtility.FromJsonOverwrite(json.Replace(setting, replacement), config);
        return config;
    }

    protected static SaveFilePayload ReadSave()
    {
        var file = JsonUtility.FromJson<EncryptedSaveFile>(File.ReadAllText(SaveManager.SavePath));
        return JsonUtility.FromJson<SaveFilePayload>(CryptoUtility.DecryptToJson(file));
    }
}
