using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each test starts from an empty engine: no objects, input, preferences or time.</summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        GameModeLoader.mission = 0; GameModeLoader.wave = 0; GameModeLoader.loadTemp = false;
        GameModeLoader.rifleManWeapon = GameModeLoader.sniperWeapon = GameModeLoader.musketoonWeapon = 0;
        Random.InitState(7);
    }

    /// <summary>Runs frames of 1/60 s, as the host's wait command does.</summary>
    protected static void Run(float seconds)
    {
        for (int i = 0; i < (int)System.Math.Round(seconds * 60); i++) Engine.Step(1 / 60f);
    }
}

/// <summary>Tests that start from the host's scene builders and give the host's commands as a player types them.</summary>
public abstract class HostTest : EngineTest
{
    protected static void Load(int scene)
    {
        Scenes.Register();
        Engine.LoadScene(scene);
    }

    /// <summary>From the menu into the battle scene: free build for mission 0, else that mission.</summary>
    protected static void Start(int mission)
    {
        Load(0);
        Do(mission == 0 ? "send MainMenu FreeBuildMode 1" : "send MainMenu LoadMission " + mission, "wait 0.1");
    }

    protected static float HealthOf(GameObject piece) => piece.GetComponent<Health>().health;

    /// <summary>Runs the game in half seconds until the condition holds or the time is up.</summary>
    protected static void RunUntil(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.5f) Do("wait 0.5");
    }

    /// <summary>Runs host commands; none of them may report an error.</summary>
    protected static void Do(params string[] lines)
    {
        foreach (var line in lines) Assert.Equal("", Host.Execute(line));
    }

    /// <summary>The mouse command that points at a spot of the field, as the player sees it through the main camera.</summary>
    protected static string MouseAt(float x, float z, float y = 0)
    {
        var camera = Camera.main.transform;
        Vector3 local = Quaternion.Inverse(camera.rotation) * (new Vector3(x, y, z) - camera.position);
        float t = (float)System.Math.Tan(System.Math.PI / 6), aspect = (float)Screen.width / Screen.height;
        float px = (local.x / local.z / (t * aspect) + 1) / 2 * Screen.width, py = (local.y / local.z / t + 1) / 2 * Screen.height;
        return System.FormattableString.Invariant($"mouse {px} {py}");
    }

    /// <summary>Picks the piece's button, points at the spot and clicks, as a player places a piece.</summary>
    protected static void Place(int index, float x, float z)
    {
        Do("send GameManager placeUnitButton " + index, MouseAt(x, z), "wait 0.05", "click", "wait 0.05", "send GameManager placeUnitButton " + index, "wait 0.05");
    }

    protected static GameObject[] Pieces(string prefab) => Engine.SceneObjects.Where(g => g.name == prefab + "(Clone)").ToArray();
    protected static GameObject Named(string name) => Engine.SceneObjects.First(g => g.name == name);
    protected static bool Shown(string name) => Named(name).activeInHierarchy;
    protected static string Text(string name) => Named(name).GetComponent<UnityEngine.UI.Text>().text;
    protected static string Sprite(string button) => Named(button).GetComponent<UnityEngine.UI.Button>().image.sprite.name;
    protected static bool Locked(string button) => !Named(button).GetComponent<UnityEngine.UI.Button>().interactable;
}
