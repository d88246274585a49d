/*
 * Checks the rules that play rests on: chain reactions along pipes, core and boss-core scoring,
 * damage and money accounting, respawn, the end of the demo and the control presets. It uses the
 * same GameTest helpers as PlayTests. Tile cases call Lay to write a hand-made pattern into a
 * cleared block of the map and rebuild the Ice view. They then Hit a shown tile, run frames so
 * chains can spread, and read Player.Score and the map to see what was destroyed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The rules that play rests on, played through the scene.
public class RuleTests : GameTest
{
    // lays tiles in the clear middle of the area and lets the plain show them
    private static void Lay(params (int x, int y, TileFlags tile)[] tiles)
    {
        // A finished level is replaced by a new game before the map is written.
        if (Player.LevelOver) NewGame();
        // This clears the 12 by 12 block from 58 to 69 on both axes, so only the laid tiles stand
        // there.
        for (int x = 58; x < 70; x++)
            for (int y = 58; y < 70; y++) Map.SetTile(x, y, TileFlags.space);
        // Score is zeroed so each pattern's score is measured on its own.
        Player.Score = 0;
        foreach (var t in tiles) Map.SetTile(t.x, t.y, t.tile);
        // The Ice view is rebuilt so the tiles written to Map have transforms to find and hit.
        Scene.Ice.Reset();
    }

    /// <summary>
    /// This matches a tile transform to a map cell within .1 units. It returns null when no tile
    /// stands there.
    /// </summary>
    private static Transform TileAt(int x, int y) => Tiles().FirstOrDefault(t => (t.position - World(x, y)).magnitude < .1f);

    private const TileFlags Vertical = TileFlags.up | TileFlags.down | TileFlags.wall, Horizontal = TileFlags.left | TileFlags.right | TileFlags.wall;

    [Fact]
    public void ChainsRunThroughPipesAndCornersAndEdgeOffJunctions()
    {
        // a turret's chain runs up a straight pipe
        Lay((62, 62, TileFlags.up), (62, 63, Vertical), (62, 64, Vertical), (66, 62, TileFlags.up), (66, 63, TileFlags.down | TileFlags.right | TileFlags.wall), (67, 63, Horizontal));
        Hit(TileAt(62, 62));
        Run("frames 30");
        Assert.Equal(12, Player.Score);
        Assert.All(new[] { 62, 63, 64 }, y => Assert.Equal(TileFlags.space, Map.GetTile(62, y)));
        // The chain is expected to leave two ChainReaction roots.
        Assert.Equal(2, Engine.Roots.Count(r => r.name == "ChainReaction(Clone)"));
        // and turns a corner
        Hit(TileAt(66, 62));
        Run("frames 30");
        // The corner pattern adds another 12 and removes the side pipe at (67, 63).
        Assert.Equal(24, Player.Score);
        Assert.Null(TileAt(67, 63));
        // a junction loses the way the chain came in and stands as a new pipe that can still be shot
        Lay((62, 62, TileFlags.up), (62, 63, TileFlags.down | Horizontal), (61, 63, Horizontal), (63, 63, Horizontal));
        Hit(TileAt(62, 62));
        Run("frames 30");
        Assert.Equal(10, Player.Score);
        Assert.Equal(Horizontal, Map.GetTile(62, 63));
        Assert.Equal("Pipe10(Clone)", TileAt(62, 63).name);
        // A direct hit scores 10 and clears the tile without any frames run.
        Hit(TileAt(62, 63));
        Assert.Equal(20, Player.Score);
        Assert.Equal(TileFlags.space, Map.GetTile(62, 63));
    }

    [Fact]
    public void CoresScoreAndStopAtDeadEndsAndBossCoresClearTheirCorners()
    {
        Lay((62, 62, TileFlags.left | TileFlags.right | TileFlags.core), (63, 62, TileFlags.left), (61, 62, Horizontal), (60, 62, TileFlags.right));
        Hit(TileAt(62, 62));
        Run("frames 30");
        // The expected score is written term by term for the core and the pipes on its two sides.
        // Every tile is gone afterwards.
        Assert.Equal(50 + 9 + 1 + 1 + 9 + 1, Player.Score);
        Assert.Empty(Tiles());
        // Four walls sit on the boss core's diagonal corners.
        Lay((64, 64, TileFlags.allDirs | TileFlags.bossCore), (63, 63, TileFlags.wall), (65, 63, TileFlags.wall), (63, 65, TileFlags.wall), (65, 65, TileFlags.wall));
        // Four hits score nothing. The fifth destroys the core, and the corner walls go with it.
        Hit(TileAt(64, 64), 4);
        Assert.Equal(0, Player.Score);
        Hit(TileAt(64, 64), 1);
        Run("frames 30");
        Assert.Equal(100 + 4 * 10, Player.Score);
        Assert.Empty(Tiles());
    }

    [Fact]
    public void DamageIsScaledByDifficultyAndItsWearIsChargedAtTheEnd()
    {
        NewGame();
        Player.Upgs[Upg.ShieldStrength] = 10;
        Player.Score = 1000;
        // Difficulty 2 applies only to the two Damage(5) calls and is reset to 1 at once. The 10
        // shield points are used up and the hull drops to 90.
        Menu.Difficulty = 2;
        Player.Damage(5);
        Player.Damage(5);
        Menu.Difficulty = 1;
        Assert.Equal((0f, 90f), (Player.Shield, Player.Health));
        Player.LevelCompleted(-2000);
        Run("frames 1");
        const string screen = "Canvas/LevelUp(Clone)/";
        Assert.Equal("Area 0 cleared", Text(screen + "Heading"));
        Assert.Equal(("-50", "-10", "-500"), (Text(screen + "HullRepair"), Text(screen + "ShieldRepair"), Text(screen + "TimeAmount")));
        // The net is 1000 - 50 - 10 - 500 = 440, which also becomes the bank.
        Assert.Equal("440", Text(screen + "Net"));
        Assert.Equal(440, Player.Bank);
    }

    [Fact]
    public void RefundUndoesEveryPurchase()
    {
        NewGame();
        Player.Bank = 10000;
        Player.LevelCompleted(0);
        Run("frames 1");
        const string m = "Canvas/LevelUp(Clone)/Middle/";
        // Three purchases are made in one script: the Spinigun, the shield and a SpiniDamage
        // level.
        Run("click " + m + "NewSpinigun/Buy\nclick " + m + "NewShield/Buy\nclick " + m + "SpinigunUpgrades/SpiniDamage/Buy\nframes 1");
        Assert.Equal("Spinigun(Clone)", Find("Player/Turret/#0").name);
        Assert.Equal(1, UpgradePanel.Levels[Upg.SpiniDamage]);
        // The purchases raise the respawn cost to 275 and take the bank from 10000 to 5500.
        Assert.Equal((275, 5500), (Player.RespawnCost, Player.Bank));
        Assert.Equal(.75f, Find("Player/Turret/#0/Barrel").GetComponent<Shoot>().Damage);
        Run("click Canvas/LevelUp(Clone)/Refund\nframes 1");
        // Refund must restore the respawn cost, the bank, the owned guns and the mounted gun.
        Assert.Equal((200, 10000, GunFlags.SingleGun, GunType.SingleGun), (Player.RespawnCost, Player.Bank, Player.GunsOwned, Player.GunType));
        // SpiniDamage falls back to .5 and its level to 0.
        Assert.Equal((0f, .5f, 0f), (Player.Upgs[Upg.ShieldStrength], Player.Upgs[Upg.SpiniDamage], UpgradePanel.Levels[Upg.SpiniDamage]));
        Assert.Equal("SingleGun(Clone)", Find("Player/Turret/#0").name);
        Assert.True(Active(m + "NewSpinigun/Buy"));
        // a retry gives back the money and takes back what it bought
        Run("click " + m + "NewShield/Buy\nclick Canvas/LevelUp(Clone)/Retry\nframes 1");
        Assert.Equal((200, 10000, 0f), (Player.RespawnCost, Player.Bank, Player.Upgs[Upg.ShieldStrength]));
    }

    [Fact]
    public void RespawnCostsMoney()
    {
        NewGame();
        Player.Score = 150;
        Player.Bank = 100;
        // With score 150 and bank 100 the panel offers Respawn. Paying leaves score 0 and bank 50,
        // which is 250 less the 200 tank cost that DeathOffersRestartOrExit shows.
        Player.Damage(100);
        Run("frames 30");
        Assert.False(Active("Canvas/RestartOrRespawn(Clone)/NoRespawn"));
        Run("click Canvas/RestartOrRespawn(Clone)/Respawn/RespawnButton\nframes 1");
        Assert.Equal((0, 50, 1, 100f), (Player.Score, Player.Bank, Player.Respawns, Player.Health));
        Assert.Equal("50", Text("Canvas/HUD/Bank"));
    }

    [Fact]
    public void TheDemoEndsAfterAreaTwo()
    {
        Player.StartGame(2);
        Run("frames 2");
        Player.LevelCompleted(0);
        // Moving on from area 2 ends the demo. The main menu shows with EndOfDemo, and Continue
        // stays available.
        Run("frames 1\nclick Canvas/LevelUp(Clone)/NextArea\nframes 1");
        Assert.True(Active("Canvas/Menus/EndOfDemo"));
        Assert.True(Active("Canvas/Menus/Main"));
        Assert.False(Active("Canvas/HUD"));
        Assert.True(Active("Canvas/Menus/Main/Continue"));
    }

    [Fact]
    public void ThePresetsLoad()
    {
        const string c = "Canvas/Menus/Settings/Controls/";
        // ControlDropdown 4 picks the control whose positive keys are Space and JoystickButton0.
        Run("click Canvas/Menus/Main/Settings\nclick Canvas/Menus/Settings/ConfigureControls\nchoose " + c + "ControlPanel/ControlDropdown 4");
        Assert.Equal(3, Find(c + "PresetDropdown").GetComponent<Dropdown>().value);
        Assert.Equal("Space, JoystickButton0", Text(c + "ControlPanel/PosKeysText"));
        // Preset 1 gives Fire the axis -3, and preset 2 gives it JoystickButton1. Preset 0 brings
        // the first keys back.
        Run("choose " + c + "PresetDropdown 1");
        Assert.Equal(new[] { -3 }, Player.Fire.GetAxes());
        Run("choose " + c + "PresetDropdown 2");
        Assert.Equal("JoystickButton1", Text(c + "ControlPanel/PosKeysText"));
        Assert.Equal(2, Find(c + "PresetDropdown").GetComponent<Dropdown>().value);
        Run("choose " + c + "PresetDropdown 0");
        Assert.Equal("Space, JoystickButton0", Text(c + "ControlPanel/PosKeysText"));
    }

    [Fact]
    public void KeyCaptureWaitsForReleaseAndEscapeOrADuplicateChangesNothing()
    {
        const string c = "Canvas/Menus/Settings/Controls/";
        Run("click Canvas/Menus/Main/Settings\nclick Canvas/Menus/Settings/ConfigureControls\nchoose " + c + "ControlPanel/ControlDropdown 1\nchoose " + c + "PresetDropdown 0");
        // Capture refuses to start while W is still held and asks for all keys to be released.
        Run("press W\nclick " + c + "ControlPanel/PosKeysText/AddPosKeyButton\nframes 2");
        Assert.Equal("Release all keys", Text(c + "PressKey(Clone)"));
        Run("release W\nframes 1");
        Assert.Equal("Press a key (Escape to cancel)", Text(c + "PressKey(Clone)"));
        // Escape cancels the capture and removes the prompt.
        Run("press Escape\nframes 2\nrelease Escape");
        Assert.Null(Find(c + "PressKey(Clone)"));
        // The selection set just before is expected to survive a frame unchanged.
        EventSystem.current.SetSelectedGameObject(Find(c + "PresetDropdown"));
        Run("frames 1");
        Assert.Equal(Find(c + "PresetDropdown"), EventSystem.current.currentSelectedGameObject);
        // W is already bound, so capturing it again leaves the list as W, UpArrow and preset 0
        // stays selected.
        Run("click " + c + "ControlPanel/PosKeysText/AddPosKeyButton\nframes 1\npress W\nframes 2\nrelease W");
        Assert.Equal("W, UpArrow", Text(c + "ControlPanel/PosKeysText"));
        Assert.Equal(0, Find(c + "PresetDropdown").GetComponent<Dropdown>().value);
    }
}
