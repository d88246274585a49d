using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program afresh: the scene as the example builds it, a new save folder,
// and the game's statics as a new run has them.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets its own save folder under the temp path, so no test reads another's saves.
    /// Dispose deletes it.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "iceplain-" + Guid.NewGuid());

    /// <summary>
    /// The statics are reset before Start because they outlive each test object. Start builds the
    /// scene, which reads the save folder and these settings.
    /// </summary>
    protected GameTest()
    {
        Application.persistentDataPath = dataPath;
        Menu.AutoFire = false;
        Menu.MusicVolume = 1;
        Screen.fullScreen = false;
        ControlsMenu.StickName = string.Empty;
        UserControl.StickNumber = 0;
        Start();
    }

    public void Dispose()
    {
        Engine.Clear();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected static PlayerScript Player => Scene.Player;

    // the program starting (again), with whatever save file there is
    protected static void Start()
    {
        PlayerScript.Paused = false;
        PlayerScript.UIActive = true;
        // A fresh instance means a locale chosen by one test does not carry into the next.
        SimpleLocalise.Instance = (SimpleLocalise)Activator.CreateInstance(typeof(SimpleLocalise), true);
        Scene.Build();
        Run("frames 2");
    }

    protected static string Run(string commands)
    {
        var output = new StringBuilder();
        foreach (string line in commands.Split('\n'))
        {
            string o = Program.Execute(line);
            // Output starting with unknown, no such, not active or cannot fails the test, so a
            // mistyped path or command cannot pass quietly.
            Assert.DoesNotMatch("^(unknown|no such|not active|cannot)", o);
            output.Append(o);
        }
        return output.ToString();
    }

    // runs frames until something is seen, at most so many
    protected static bool Until(Func<bool> seen, int frames)
    {
        while (frames-- > 0 && !seen()) Run("frames 1");
        // The check runs before each frame and once more at the end. With zero frames it only
        // checks the present state.
        return seen();
    }

    protected static void NewGame() => Run("click Canvas/Menus/Main/NewGame\nframes 2");

    protected static GameObject Find(string path) => Program.Find(path);

    protected static string Text(string path) => Find(path).GetComponent<Text>().text;

    protected static bool Active(string path) => Find(path) != null && Find(path).activeInHierarchy;

    protected static Transform[] Children(string path)
    {
        Transform t = Find(path).transform;
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
    }

    protected static Transform[] Tiles() => Children("Ice").Where(t => !t.name.StartsWith("Plane")).ToArray();

    /// <summary>
    /// This reads the private field "map" of Plain by name, so renaming that field breaks every
    /// test that uses Map.
    /// </summary>
    internal static TPK_Map Map => (TPK_Map)typeof(Plain).GetField("map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene.Ice);

    // the world position of a map tile, while the tank is near the map's centre
    protected static Vector3 World(int x, int y) => new Vector3(4 * x - 254, 0, 4 * y - 254);

    // puts the tank two tiles south of a map tile and lets the plain bring the tiles around it
    protected static Transform Visit(int x, int y)
    {
        // Tiles are 4 units apart, so −8 on z is two tiles south. For example, tile (64, 64) is at
        // World (2, 0, 2), so the tank goes to (2, .3, −6).
        Player.transform.position = World(x, y) + new Vector3(0, .3f, -8);
        Run("frames 10");
        // This gives null when no tile stands there, as for a space tile.
        return Tiles().FirstOrDefault(t => (t.position - World(x, y)).magnitude < .1f);
    }

    // a bullet of that damage striking a tile
    protected static void Hit(Transform target, float damage = 1)
    {
        GameObject bullet = UnityEngine.Object.Instantiate(Find("Prefabs/Bullet"), target.position, Quaternion.identity);
        // The bullet's mass carries its damage.
        bullet.GetComponent<Rigidbody>().mass = damage;
        Run("frames 1");
    }

    // the map tiles that hold a flag
    protected static (int x, int y)[] TilesWith(TileFlags flag) => TilesWhere(t => (t & flag) == flag);

    /// <summary>
    /// This scans all 128 × 128 = 16384 tiles. TilesWith needs every bit of the flag set, so a tile
    /// holding only part of a combined flag is left out.
    /// </summary>
    protected static (int x, int y)[] TilesWhere(Func<TileFlags, bool> match) =>
        (from x in Enumerable.Range(0, 128) from y in Enumerable.Range(0, 128) where match(Map.GetTile(x, y)) select (x, y)).ToArray();
}
