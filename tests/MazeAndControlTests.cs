/*
 * Unit tests that build maps and controls directly, with no scene. Two tests check MakeMaze: the
 * links between tiles, where core tiles go and how close to the edge a maze may sit. Three check
 * UserControl: its limits on keys and axes, the value it reads from keys and stick axes, and its
 * binary and text save formats.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Maze generation and the mapping of keys and axes to controls.
public class MazeAndControlTests
{
    /// <summary>
    /// Each direction flag is paired with the flag its neighbour must carry back and with the step
    /// to that neighbour; up is +1 in y and right is +1 in x.
    /// </summary>
    private static readonly (TileFlags exit, TileFlags back, int dx, int dy)[] Ways =
    {
        (TileFlags.up, TileFlags.down, 0, 1), (TileFlags.down, TileFlags.up, 0, -1),
        (TileFlags.right, TileFlags.left, 1, 0), (TileFlags.left, TileFlags.right, -1, 0),
    };

    [Fact]
    public void AMazeIsJoinedAroundItsCore()
    {
        var map = new TPK_Map();
        map.MakeMaze(64, 64, 6, 6);
        TileFlags core = map.GetTile(64, 64);
        // The centre tile holds the core bits of bossCore and none of its other bits, so a maze at
        // these coordinates gets an ordinary core.
        Assert.Equal(TileFlags.core, core & TileFlags.bossCore);
        int tiles = 0;
        // Scans a 17 by 17 square, 8 tiles either side of the centre.
        for (int x = 56; x <= 72; x++)
            for (int y = 56; y <= 72; y++)
            {
                TileFlags t = map.GetTile(x, y);
                if (t == TileFlags.space) continue;
                tiles++;
                // Links must agree both ways: a tile opens up exactly when the tile above it opens
                // down, so every passage can be walked in both directions.
                foreach (var w in Ways)
                    Assert.Equal((t & w.exit) != 0, (map.GetTile(x + w.dx, y + w.dy) & w.back) != 0);
                int exits = Ways.Count(w => (t & w.exit) != 0);
                // Apart from the core, a tile with more than one exit must share a bit with wall,
                // and one with at most one exit must not; a straight passage with up and down has
                // 2 exits, so it needs the wall bit.
                if (t != core) Assert.Equal(exits > 1, (t & TileFlags.wall) != 0);
            }
        Assert.True(tiles > 40);
        // Exactly one tile of the whole 128 by 128 map holds a core bit; i walks it row by row,
        // with i % 128 as x and i / 128 as y, so i = 130 is tile (2, 1).
        Assert.Equal(1, Enumerable.Range(0, 128 * 128).Count(i => (map.GetTile(i % 128, i / 128) & TileFlags.core) != 0));
        // a maze most of the map wide
        map.Clear();
        map.MakeMaze(64, 64, 50, 50);
        // More than 1500 of the 16384 tiles must be filled.
        Assert.True(Enumerable.Range(0, 128 * 128).Count(i => map.GetTile(i % 128, i / 128) != TileFlags.space) > 1500);
    }

    [Fact]
    public void TheBossMazeHasTheBossCoreWalledAtItsCornersAndMazesStayOffTheEdge()
    {
        var map = new TPK_Map();
        map.MakeMaze(-40, -40, 10, 10);
        // A maze asked for at (-40, -40) must put a tile open all four ways and marked bossCore at
        // (40, 40).
        Assert.Equal(TileFlags.allDirs | TileFlags.bossCore, map.GetTile(40, 40));
        // The four diagonal neighbours of the boss core must be exactly wall, with no direction
        // bits.
        Assert.All(new[] { (39, 39), (41, 39), (39, 41), (41, 41) }, c => Assert.Equal(TileFlags.wall, map.GetTile(c.Item1, c.Item2)));
        map.Clear();
        // Centres 5 tiles from one edge and 3 from the other (124 of 0 to 127) must leave the
        // centre tile as space.
        map.MakeMaze(5, 64, 6, 6);
        map.MakeMaze(64, 124, 6, 6);
        Assert.Equal(TileFlags.space, map.GetTile(5, 64));
        Assert.Equal(TileFlags.space, map.GetTile(64, 124));
    }

    [Fact]
    public void KeysAndAxesHaveLimits()
    {
        var c = new UserControl("MoveX");
        Assert.True(c.AddPosKey(KeyCode.D));
        // A key already in the positive list is refused.
        Assert.False(c.AddPosKey(KeyCode.D));
        Assert.True(c.AddKeyAxis(KeyCode.RightArrow, KeyCode.LeftArrow));
        c.AddPosKey(KeyCode.L);
        c.AddPosKey(KeyCode.K);
        // With four positive keys (D, RightArrow from the key axis, L and K), both a fifth key and
        // a new key axis are refused.
        Assert.False(c.AddPosKey(KeyCode.J));
        Assert.False(c.AddKeyAxis(KeyCode.J, KeyCode.H));
        // DeleteKey finds LeftArrow in the negative list, so DeleteNegKey has nothing left to
        // remove.
        Assert.True(c.DeleteKey(KeyCode.LeftArrow));
        Assert.False(c.DeleteNegKey(KeyCode.LeftArrow));
        // Index 1 is RightArrow, so removing it leaves D, L and K, and index 3 is then past the
        // end, which reads as KeyCode.None.
        Assert.True(c.DeletePosKeyAt(1));
        Assert.Equal(new[] { KeyCode.D, KeyCode.L, KeyCode.K }, Enumerable.Range(0, c.NumPosKeys).Select(c.GetPosKeyAt));
        Assert.Equal(KeyCode.None, c.GetPosKeyAt(3));
        // 17 is refused and -16 is taken; adding -16 a second time counts as a duplicate.
        Assert.False(c.AddAxis(17));
        Assert.True(c.AddAxis(-16));
        Assert.False(c.AddAxis(-16));
        c.AddAxis(2);
        c.AddAxis(3);
        c.AddAxis(4);
        // -16, 2, 3 and 4 fill four slots, so 5 is refused.
        Assert.False(c.AddAxis(5));
        Assert.False(c.ChangeAxisAt(1, 2));
        // Index 1 holds 2: changing it to 2 fails, while changing it to -7 gives -16, -7, 3, 4;
        // index 4 is past the end.
        Assert.True(c.ChangeAxisAt(1, -7));
        Assert.False(c.ChangeAxisAt(4, 1));
        // Deleting index 0 and then the value 3 leaves -7 and 4, so a second delete of 3 finds
        // nothing.
        Assert.True(c.DeleteAxisAt(0));
        Assert.True(c.DeleteAxis(3));
        Assert.False(c.DeleteAxis(3));
        Assert.Equal(new[] { -7, 4 }, c.GetAxes());
        // Names drop the sign, so -7 is named Axis7.
        Assert.Equal(new[] { "Axis7", "Axis4" }, c.GetAxisNames());
    }

    [Fact]
    public void TheValueAddsKeysAndAxesOfTheChosenStick()
    {
        // Clears Input, so no keys or axes left over from another test count here.
        Engine.Clear();
        var c = new UserControl("MoveX");
        c.AddKeyAxis(KeyCode.JoystickButton1, KeyCode.A);
        c.AddAxis(-2);
        UserControl.StickNumber = 1;
        Input.SetAxis("Joy1Axis2", .25f);
        // Axis -2 reads Joy1Axis2 inverted, because stick 1 is chosen, so 0.25 gives -0.25.
        Assert.Equal(-.25f, c.GetValue());
        Input.Press(KeyCode.Joystick2Button1);
        // JoystickButton1 stands for a button of the chosen stick, so the same button on stick 2
        // adds nothing.
        Assert.Equal(-.25f, c.GetValue());
        Input.Press(KeyCode.Joystick1Button1);
        // On stick 1 it adds 1: 1 - 0.25 = 0.75.
        Assert.Equal(.75f, c.GetValue());
        Assert.True(c.GetJustPressed());
        Input.Press(KeyCode.A);
        // A adds -1: 1 - 1 - 0.25 = -0.25.
        Assert.Equal(-.25f, c.GetValue());
        c.IgnoreNegative = true;
        // Neither A nor the axis's -0.25 counts now, which leaves 1 rather than 0.75.
        Assert.Equal(1, c.GetValue());
        Engine.Frame(0);
        // The frame clears key edges through Input.EndFrame, so the earlier press is no longer
        // just pressed.
        Assert.False(c.GetJustPressed());
        Input.Release(KeyCode.A);
        Assert.True(c.GetNegJustReleased());
        // a key kept for another stick answers for the chosen one
        var fire = new UserControl("Fire", true);
        fire.AddPosKey(KeyCode.Joystick2Button3);
        Input.Press(KeyCode.Joystick1Button3);
        // Stick 1 is chosen, so pressing Joystick1Button3 sets the value of the stored
        // Joystick2Button3 to 1.
        Assert.Equal(1, fire.GetValue());
        // Puts back stick 0 and clears Input, leaving the statics as this test found them.
        UserControl.StickNumber = 0;
        Engine.Clear();
    }

    [Fact]
    public void AControlSurvivesBinaryAndTextRoundTrips()
    {
        var c = new UserControl("Fire", true);
        c.AddKeyAxis(KeyCode.Space, KeyCode.B);
        c.AddPosKey(KeyCode.JoystickButton0);
        c.AddAxis(-3);
        c.AddAxis(5);
        var stream = new MemoryStream();
        // Binary and text forms go one after the other into one stream and are read back in that
        // order from position 0, so the binary read must stop exactly where its own data ends.
        c.Write(new BinaryWriter(stream));
        var text = new StreamWriter(stream);
        c.Write(text);
        // Pushes the StreamWriter's buffered text into the stream before rewinding.
        text.Flush();
        stream.Position = 0;
        var fromBinary = new UserControl();
        fromBinary.Read(new BinaryReader(stream));
        var fromText = new UserControl();
        fromText.Read(new StreamReader(stream));
        foreach (UserControl r in new[] { fromBinary, fromText })
        {
            Assert.Equal(("Fire", true), (r.Name, r.IgnoreNegative));
            Assert.Equal(new[] { -3, 5 }, r.GetAxes());
            // The key axis put Space first among positive keys and B among negative ones, and
            // JoystickButton0 came second.
            Assert.Equal((KeyCode.Space, KeyCode.JoystickButton0, KeyCode.B), (r.GetPosKeyAt(0), r.GetPosKeyAt(1), r.GetNegKeyAt(0)));
        }
    }
}
