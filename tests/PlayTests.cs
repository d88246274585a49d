/*
 * Drives the game scene the way a player would, through the shared GameTest helpers. Run takes
 * newline-separated commands (press, release, frames, click, toggle, slide, choose, stick, axis
 * and show) and returns text for show. Find, Children, Text and Active read the scene by slash
 * paths. Most cases start with NewGame, write static game state such as Player.Upgs, Player.Bank
 * or Menu.AutoFire directly, script input, and then assert on the hierarchy, the HUD texts and the
 * Player fields. Key presses are almost always followed by at least one frame before the release,
 * so the game sees the key down in some frame.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game played through the scene with keys, clicks and frames.
public class PlayTests : GameTest
{
    [Fact]
    public void NewGameStartsAreaZero()
    {
        // Before any game exists the Continue entry is expected to be hidden.
        Assert.False(Active("Canvas/Menus/Main/Continue"));
        NewGame();
        // The radar starts with four entries, the same count of cores that
        // ShootingTheCoresBringsTheBossWhoseCoreCompletesTheArea finds in area 0.
        Assert.Equal(4, Children("Canvas/HUD/Radar").Length);
        // Only the prefix is checked, so the seconds digit may have moved by the time this runs.
        Assert.StartsWith("6:4", Text("Canvas/HUD/Timer"));
        Assert.Equal("Area 0", Text("Canvas/HUD/Area"));
        Assert.Equal("Area 0", Text("Canvas/LevelTitle(Clone)"));
        Assert.True(Active("Canvas/HUD"));
        Assert.False(Active("Canvas/Menus"));
        Assert.Equal("SingleGun(Clone)", Find("Player/Turret/#0").name);
        // Starting a game is expected to have written demo.balls under dataPath.
        Assert.True(File.Exists(Path.Combine(dataPath, "demo.balls")));
        // area 3 lays a ring of seven mazes, each with its pointer
        Player.StartGame(3);
        // Two frames let the new area build before its core tiles are counted.
        Run("frames 2");
        Assert.Equal(7, TilesWith(TileFlags.core).Length);
        // The pause menu opens on an Escape held for one frame. Leaving through Exit is expected
        // to clear the radar.
        Run("press Escape\nframes 1\nrelease Escape\nclick Canvas/Menus/Pause/Exit");
        Assert.Empty(Children("Canvas/HUD/Radar"));
    }

    [Fact]
    public void ContinueReturnsToTheSavedArea()
    {
        NewGame();
        // Completing area 0 and clicking NextArea moves on to area 1. Start is then called again,
        // so the Continue label and target must come from what was kept, not from the running
        // game.
        Player.LevelCompleted(0);
        Run("frames 2\nclick Canvas/LevelUp(Clone)/NextArea\nframes 2");
        Start();
        Assert.Equal("Return to Area 1", Text("Canvas/Menus/Main/Continue/Text"));
        Run("click Canvas/Menus/Main/Continue\nframes 2");
        Assert.Equal("Area 1", Text("Canvas/HUD/Area"));
    }

    [Fact]
    public void ShowTellsWhatTheScreenShows()
    {
        NewGame();
        // The show line lists the quoted text, the active flag, the position, scale, color and
        // anchorMax. Scale is matched loosely because the title is still animating, as
        // TheAreaTitleGrowsShrinksAndGoes shows.
        Assert.Matches(@"^""Area 0"" active \(0, 0, 0\) scale \(0\.\d+, 0\.\d+, 0\.\d+\) color \([\d.]+, [\d.]+, [\d.]+, [\d.]+\) anchorMax \(1, 1\)$", Run("show Canvas/LevelTitle(Clone)"));
        Assert.Matches(@" rotation \(\d", Run("show Canvas/HUD/Radar/#0"));
        // The engine light stays off until W has been held for a frame.
        Assert.EndsWith(" light off", Run("show Player/EnginePosZ/Engine"));
        Run("press W\nframes 1");
        Assert.EndsWith(" light on", Run("show Player/EnginePosZ/Engine"));
        // Ice carries three audio sources, and only the first is expected to be playing.
        Assert.EndsWith(" audio playing 1 audio stopped 0 audio stopped 0", Run("show Ice"));
    }

    [Fact]
    public void DrivingStreamsTheTilesAroundTheTank()
    {
        NewGame();
        // After 300 frames of W only the positive-Z engine's light is on, not the negative-Z one.
        Run("press W\nframes 300");
        Assert.Equal((true, false), (Find("Player/EnginePosZ/Engine").GetComponent<Light>().enabled, Find("Player/EngineNegZ/Engine").GetComponent<Light>().enabled));
        // D is held for 200 frames and then released. The 100 further frames let the tank settle
        // before its position is read.
        Run("release W\npress D\nframes 200\nrelease D\nframes 100");
        Vector3 p = Player.transform.position;
        // The camera is expected to sit 8 units behind the tank in z, compared to 2 decimal
        // places.
        Assert.Equal(p.z - 8, Find("Camera").transform.position.z, 2);
        Assert.True(p.z > 30 && p.x > 20, "the tank drove north then east: " + p);
        TheTilesUnderThePlanesStand(p);
        // in area 1, with lone walls all over the map, the tank goes north across the map's seam and back
        Player.StartGame(1);
        // The tank is moved directly, 8 units per frame: 40 steps north and then 40 back. One
        // frame runs after each step so the tile streaming sees every position.
        for (int i = 0; i < 80; i++)
        {
            Player.transform.position += new Vector3(0, 0, i < 40 ? 8 : -8);
            Run("frames 1");
        }
        TheTilesUnderThePlanesStand(Player.transform.position);
    }

    private static void TheTilesUnderThePlanesStand(Vector3 p)
    {
        // Each Ice child whose name starts with Plane must lie within 32 units of the tank on both
        // x and z.
        Transform[] planes = Children("Ice").Where(t => t.name.StartsWith("Plane")).ToArray();
        Assert.All(planes, t => Assert.True(Mathf.Abs(t.position.x - p.x) < 32 && Mathf.Abs(t.position.z - p.z) < 32));
        // every tile of the map under the planes stands there, and nothing else
        float left = planes.Min(t => t.position.x) - 6, bottom = planes.Min(t => t.position.z) - 6;
        // This builds a 12 by 12 grid of sample points 4 units apart. The cast applies to the
        // whole sum before the integer division by 4. For example, left = -6 gives x = 248 / 4 =
        // 62 at i = 0 and 292 / 4 = 73 at i = 11.
        var expected = from i in Enumerable.Range(0, 12) from j in Enumerable.Range(0, 12)
                       let x = (int)(left + 4 * i + 254) / 4 let y = (int)(bottom + 4 * j + 254) / 4
                       where Map.GetTile(x, y) != TileFlags.space select World(x, y);
        // Both sides are sorted by x and then z, so only the set of positions matters. An extra or
        // missing tile transform fails the assert.
        Assert.Equal(expected.OrderBy(v => v.x).ThenBy(v => v.z), Tiles().Select(t => t.position).OrderBy(v => v.x).ThenBy(v => v.z));
    }

    [Fact]
    public void TheTurretAimsAndFires()
    {
        NewGame();
        // SingleDamage 2 is expected to show up as the bullet's mass.
        Player.Upgs[Upg.SingleDamage] = 2;
        // Holding J for 40 frames turns the turret to face -x. Space is then held for 10 frames,
        // and that is expected to fire exactly one bullet.
        Run("press J\nframes 40\nrelease J\npress Space\nframes 10\nrelease Space\nframes 10");
        Assert.Equal(-1, Find("Player/Turret").transform.forward.x, 3);
        Rigidbody[] bullets = Engine.Roots.Where(r => r.name == "Bullet(Clone)").Select(b => b.GetComponent<Rigidbody>()).ToArray();
        Assert.Single(bullets);
        Assert.True(bullets[0].velocity.x < -10 && bullets[0].transform.position.x < -2);
        Assert.Equal(2, bullets[0].mass);
        // Forty more frames are expected to remove the bullet.
        Run("frames 40");
        Assert.DoesNotContain(Engine.Roots, r => r.name == "Bullet(Clone)");
        // With AutoFire on, bullets appear without Space held.
        Menu.AutoFire = true;
        Run("frames 50");
        Assert.True(Engine.Roots.Count(r => r.name == "Bullet(Clone)") > 1);
    }

    [Fact]
    public void GunsSwapAmongThoseOwnedAndTakeTheirUpgrades()
    {
        NewGame();
        Player.GunsOwned = GunFlags.SingleGun | GunFlags.TripleGun | GunFlags.BeamGun;
        // E steps forward to the next owned gun, here TripleGun.
        Run("press E\nframes 1\nrelease E\nframes 1");
        Assert.Equal("TripleGun(Clone)", Find("Player/Turret/#0").name);
        // After 2 and then 4 are pressed, the mounted gun is BeamGun.
        Run("press 2\nframes 1\nrelease 2\npress 4\nframes 1\nrelease 4\nframes 1");
        Assert.Equal("BeamGun(Clone)", Find("Player/Turret/#0").name);
        // Q steps back among the owned guns to TripleGun.
        Run("press Q\nframes 1\nrelease Q\nframes 1");
        Assert.Equal("TripleGun(Clone)", Find("Player/Turret/#0").name);
        // The upgrade is set after the gun is mounted, so each barrel's RateOfFire must read it
        // live.
        Player.Upgs[Upg.TripleRateOfFire] = 7;
        Assert.All(Children("Player/Turret/#0"), barrel => Assert.Equal(7, barrel.GetComponent<Shoot>().RateOfFire));
    }

    [Fact]
    public void ShootingTheCoresBringsTheBossWhoseCoreCompletesTheArea()
    {
        NewGame();
        (int x, int y)[] cores = TilesWith(TileFlags.core);
        Assert.Equal(4, cores.Length);
        for (int i = 0; i < 4; i++)
        {
            // Each core hit removes one radar entry, leaving 3, 2, 1 and 0.
            Hit(Visit(cores[i].x, cores[i].y));
            Assert.Equal(3 - i, Children("Canvas/HUD/Radar").Length);
        }
        Assert.True(Player.Score >= 200);
        // Until polls for up to 1000 frames. It stops once exactly one tile carries the core flag,
        // and a single boss core is then expected.
        Assert.True(Until(() => TilesWith(TileFlags.core).Length == 1, 1000));
        var boss = Assert.Single(TilesWith(TileFlags.bossCore));
        Assert.Single(Children("Canvas/HUD/Radar"));
        // The boss core takes five hits, and the radar empties.
        Hit(Visit(boss.x, boss.y), 5);
        Assert.Empty(Children("Canvas/HUD/Radar"));
        // After 1000 more frames the level is over and the level-up screen is showing.
        Run("frames 1000");
        Assert.True(Player.LevelOver);
        Assert.True(Active("Canvas/LevelUp(Clone)"));
    }

    [Fact]
    public void TheTimerCountsDownAndGoesRed()
    {
        NewGame();
        Run("frames 50");
        Assert.Equal("6:43\n", Text("Canvas/HUD/Timer"));
        Assert.Equal(Color.green, Find("Canvas/HUD/Timer").GetComponent<Text>().color);
        // Engine.Frame is stepped directly 410 times, which brings the timer down to 0:07 and
        // turns it red.
        for (int i = 0; i < 410; i++) Engine.Frame(1);
        Assert.Equal("0:07\n", Text("Canvas/HUD/Timer"));
        Assert.Equal(Color.red, Find("Canvas/HUD/Timer").GetComponent<Text>().color);
    }

    [Fact]
    public void EnemiesShootBombAndExplode()
    {
        // Area 2 is started directly, without NewGame. Each wait is bounded: a Bomber within 600
        // frames, then a Bomblet, then an explosion, 200 frames each.
        Player.StartGame(2);
        Assert.True(Until(() => Children("SpawnerParent").Any(t => t.name == "Bomber(Clone)"), 600));
        Assert.True(Until(() => Children("SpawnerParent").Any(t => t.name == "Bomblet(Clone)"), 200));
        Assert.True(Until(() => Engine.Roots.Any(r => r.name == "Explosion(Clone)"), 200));
        // a turret's shots home in on the tank
        var turret = TilesWhere(t => t is TileFlags.up or TileFlags.down or TileFlags.left or TileFlags.right)[0];
        Visit(turret.x, turret.y);
        float health = Player.Health;
        // Standing next to the turret for 400 frames must cost some health.
        Run("frames 400");
        Assert.True(Player.Health < health);
    }

    [Fact]
    public void DamageTakesShieldThenArmorThenHull()
    {
        NewGame();
        // With ArmorStrength and ShieldStrength both at 10, one explosion at the tank leaves the
        // shield at 0, the armor at 5 and the hull untouched.
        Player.Upgs[Upg.ArmorStrength] = 10;
        Player.Upgs[Upg.ShieldStrength] = 10;
        GameObject explosion = Find("Prefabs/Explosion");
        UnityEngine.Object.Instantiate(explosion, Player.transform.position, Quaternion.identity);
        Run("frames 1");
        Assert.Equal((0f, 5f, 100f), (Player.Shield, Player.Armor, Player.Health));
        // A hit tints the tank yellow. It is expected to be back to white ten frames later.
        Assert.Equal(Color.yellow, Player.GetComponent<Renderer>().material.color);
        Assert.Equal(0, ((RectTransform)Find("Canvas/HUD/ShieldBar").transform).anchorMax.y, 3);
        UnityEngine.Object.Instantiate(explosion, Player.transform.position, Quaternion.identity);
        Run("frames 1");
        Assert.Equal((0f, 0f), (Player.Shield, Player.Armor));
        // The second explosion empties the armor and takes the hull from 100 to 95, which is not
        // yet low enough to sound the klaxon.
        Assert.Equal(95, Player.Health, 0);
        Assert.False(Player.KlaxonOn);
        // Seven simultaneous explosions take the hull from 95 to 25, so 10 each. The health bar
        // height follows as .25, and the klaxon turns on.
        for (int i = 0; i < 7; i++) UnityEngine.Object.Instantiate(explosion, Player.transform.position, Quaternion.identity);
        Run("frames 1");
        Assert.Equal(25, Player.Health, 0);
        Assert.Equal(.25f, ((RectTransform)Find("Canvas/HUD/HealthBar").transform).anchorMax.y, 2);
        Assert.True(Player.KlaxonOn);
        Run("frames 10");
        Assert.Equal(Color.white, Player.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void DeathOffersRestartOrExit()
    {
        NewGame();
        // A fatal hit with nothing earned shows NoRespawn in place of Respawn. RespawnCostsMoney
        // in RuleTests covers the case with money.
        Player.Damage(100);
        Run("frames 30");
        Assert.False(Active("Player/Turret"));
        Assert.Equal("200", Text("Canvas/RestartOrRespawn(Clone)/TankCostText"));
        Assert.False(Active("Canvas/RestartOrRespawn(Clone)/Respawn"));
        Assert.True(Active("Canvas/RestartOrRespawn(Clone)/NoRespawn"));
        // Restart removes the panel and brings back full health and the turret.
        Run("click Canvas/RestartOrRespawn(Clone)/Restart/RestartButton\nframes 2");
        Assert.Null(Find("Canvas/RestartOrRespawn(Clone)"));
        Assert.Equal(100, Player.Health);
        Assert.True(Active("Player/Turret"));
        Player.Damage(100);
        // Dying again and choosing Exit returns to the main menu with the HUD hidden.
        Run("frames 30\nclick Canvas/RestartOrRespawn(Clone)/QuitPanel/ExitButton\nframes 2");
        Assert.True(Active("Canvas/Menus/Main"));
        Assert.False(Active("Canvas/HUD"));
    }

    [Fact]
    public void PauseResumesAndExitsToTheMainMenu()
    {
        NewGame();
        // Escape both opens and closes the pause menu, and timeScale is 0 while it is open.
        Run("press Escape\nframes 1\nrelease Escape\nframes 1");
        Assert.True(Active("Canvas/Menus/Pause"));
        Assert.Equal(0, Time.timeScale);
        Run("press Escape\nframes 1\nrelease Escape\nframes 1");
        Assert.False(Active("Canvas/Menus"));
        Assert.Equal(1, Time.timeScale);
        // P is a second key that opens pause.
        Run("press P\nframes 1\nrelease P\nframes 1");
        Assert.True(Active("Canvas/Menus/Pause"));
        // Exiting from pause must set timeScale back to 1, or the main menu would stay frozen.
        Run("click Canvas/Menus/Pause/Exit\nframes 1");
        Assert.True(Active("Canvas/Menus/Main"));
        Assert.False(Active("Canvas/Menus/Pause"));
        Assert.False(Active("Canvas/HUD"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheLevelUpScreenPaysAndSellsUpgrades()
    {
        NewGame();
        Player.Score = 3000;
        // Score 3000 with LevelCompleted(100) gives a +300 time bonus, so the net and the bank are
        // 3000 + 300 = 3300.
        Player.LevelCompleted(100);
        Run("frames 2");
        const string screen = "Canvas/LevelUp(Clone)/";
        Assert.Equal("FLAWLESS VICTORY", Text(screen + "Heading"));
        Assert.Equal("+300", Text(screen + "TimeAmount"));
        Assert.Equal("3300", Text(screen + "Net"));
        Assert.Equal("3300", Text("Canvas/HUD/Bank"));
        // Buying armor sets ArmorStrength to 10, opens ArmorUpgrades and hides the shield
        // purchase.
        Run("click " + screen + "Middle/NewArmor/Buy\nframes 1");
        Assert.Equal(10, Player.Upgs[Upg.ArmorStrength]);
        Assert.True(Active(screen + "Middle/ArmorUpgrades"));
        Assert.False(Active(screen + "Middle/NewShield/Buy"));
        // CorePower takes the bank to 800, so the two purchases cost 2500 between them. The Buy
        // button then hides.
        Run("click " + screen + "Middle/Core/CorePower/Buy\nframes 1");
        Assert.Equal(125, Player.Upgs[Upg.CorePower]);
        Assert.Equal("800", Text("Canvas/HUD/Bank"));
        Assert.False(Active(screen + "Middle/Core/CorePower/Buy"));
        // Refund restores the bank and the armor level.
        Run("click " + screen + "Refund\nframes 1");
        Assert.Equal("3300", Text("Canvas/HUD/Bank"));
        Assert.Equal(0, Player.Upgs[Upg.ArmorStrength]);
        Run("click " + screen + "NextArea\nframes 2");
        Assert.Null(Find(screen));
        Assert.Equal("Area 1", Text("Canvas/HUD/Area"));
    }

    [Fact]
    public void ProgressSettingsAndControlsAreSavedAndLoaded()
    {
        const string settings = "Canvas/Menus/Settings/";
        // AutoFire, Fullscreen and music volume are set through the settings UI.
        Run("click Canvas/Menus/Main/Settings\nframes 2\ntoggle " + settings + "AutoFire on\ntoggle " + settings + "Fullscreen on\nslide " + settings + "Music 0.4");
        // Capturing F while adding a key to the selected control makes it MoveX's third positive
        // key, index 2.
        Run("click " + settings + "ConfigureControls\nclick " + settings + "Controls/ControlPanel/PosKeysText/AddPosKeyButton\nframes 2\npress F\nframes 1\nrelease F\nframes 1\nclick " + settings + "Back");
        NewGame();
        Player.Bank = 1234;
        Player.Upgs[Upg.CorePower] = 150;
        UpgradePanel.Levels[Upg.CorePower] = 2;
        Player.LevelCompleted(0);
        Run("frames 2\nclick Canvas/LevelUp(Clone)/NextArea\nframes 2");
        // The in-memory values are reset before Start, so the checks that follow can only pass if
        // they are read back from what was stored.
        Menu.AutoFire = Screen.fullScreen = false;
        Menu.MusicVolume = 1;
        UpgradePanel.Levels[Upg.CorePower] = 0;
        Start();
        Assert.Equal((150f, 2f), (Player.Upgs[Upg.CorePower], UpgradePanel.Levels[Upg.CorePower]));
        Assert.Equal("Return to Area 1", Text("Canvas/Menus/Main/Continue/Text"));
        Assert.Equal(1234, Player.Bank);
        Assert.True(Menu.AutoFire && Screen.fullScreen);
        Assert.Equal(.4f, Menu.MusicVolume);
        Assert.Equal(KeyCode.F, Player.MoveX.GetPosKeyAt(2));
        string[] custom = File.ReadAllLines(Path.Combine(dataPath, "custom.preset.txt"));
        // The custom preset file starts with the MoveX entry in a fixed line order.
        Assert.Equal(new[] { "", "MoveX", "False", "1", "3", "2" }, custom.Take(6));
    }

    [Fact]
    public void ControlsAreRebound()
    {
        const string c = "Canvas/Menus/Settings/Controls/";
        // stick Pad names a joystick. Choosing it in ControllerDropdown sets StickNumber to 1, and
        // ControlDropdown 2 picks the control bound to L and J.
        Run("stick Pad\nclick Canvas/Menus/Main/Settings\nframes 2\nclick Canvas/Menus/Settings/ConfigureControls");
        Run("choose " + c + "ControllerDropdown 1\nchoose " + c + "ControlPanel/ControlDropdown 2");
        Assert.Equal(("Pad", 1), (ControlsMenu.StickName, UserControl.StickNumber));
        Assert.Equal(("L", "J"), (Text(c + "ControlPanel/PosKeysText"), Text(c + "ControlPanel/NegKeysText")));
        Assert.Equal(4, Find(c + "ControlPanel/Axis0Dropdown").GetComponent<Dropdown>().value);
        // With axis 6 chosen and inversion on, GetAxes reports -6, and a -0.5 reading yields +0.5.
        Run("choose " + c + "ControlPanel/Axis0Dropdown 6\ntoggle " + c + "ControlPanel/Axis0InvertToggle on\naxis Joy1Axis6 -0.5");
        Assert.Equal(new[] { -6 }, Player.TurretX.GetAxes());
        Assert.Equal(.5f, Player.TurretX.GetValue());
        // Editing a control moves the preset dropdown to 3.
        Assert.Equal(3, Find(c + "PresetDropdown").GetComponent<Dropdown>().value);
        // IgnoreNegative hides the negative keys. After the positive key is removed and L is
        // pressed, the positive keys read None.
        Run("toggle " + c + "ControlPanel/IgnoreNegToggle on\nclick " + c + "ControlPanel/PosKeysText/RemovePosKeyButton\nframes 2\npress L\nframes 1\nrelease L\nframes 1");
        Assert.True(Player.TurretX.IgnoreNegative);
        Assert.False(Active(c + "ControlPanel/NegKeysText"));
        Assert.Equal("None", Text(c + "ControlPanel/PosKeysText"));
        // Choosing preset 0 brings the L binding back.
        Run("choose " + c + "PresetDropdown 0");
        Assert.Equal("L", Text(c + "ControlPanel/PosKeysText"));
    }

    [Fact]
    public void SettingsChangeTheGameAndGoBack()
    {
        const string s = "Canvas/Menus/Settings/";
        Run("click Canvas/Menus/Main/Settings\nframes 2");
        Assert.Equal("Back to main menu", Text(s + "Back/Text"));
        // Joystick axis and button input is shown live in the settings: the slider follows
        // Joy0Axis1, and the light is green while the button is down.
        Run("toggle " + s + "AutoFire on\ntoggle " + s + "Fullscreen on\nslide " + s + "Music 0.3\naxis Joy0Axis1 -0.5\npress JoystickButton0\nframes 1");
        Assert.True(Menu.AutoFire && Screen.fullScreen);
        Assert.All(Scene.Ice.GetComponents<AudioSource>(), a => Assert.Equal(.3f, a.volume));
        Assert.Equal(-.5f, Find(s + "AxisSlider").GetComponent<Slider>().value);
        Assert.Equal(Color.green, Find(s + "ButtonLight").GetComponent<Image>().color);
        // Fullscreen is turned off outside the menu. One frame later the toggle is expected to
        // reflect it.
        Screen.fullScreen = false;
        Run("release JoystickButton0\nframes 1");
        Assert.False(Find(s + "Fullscreen").GetComponent<Toggle>().isOn);
        Assert.Equal(Color.gray, Find(s + "ButtonLight").GetComponent<Image>().color);
        Run("click " + s + "Back");
        Assert.True(Active("Canvas/Menus/Main"));
        Assert.False(Active(s));
        NewGame();
        // Back returns to whichever menu opened the settings, here the pause menu.
        Run("press Escape\nframes 1\nrelease Escape\nclick Canvas/Menus/Pause/Settings\nframes 1\nclick " + s + "Back");
        Assert.True(Active("Canvas/Menus/Pause"));
    }

    [Fact]
    public void RegisteredTextsFollowTheLocale()
    {
        string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Strings", "test.txt");
        // The test.txt strings file is picked by setting Locale to test. The {0} in ReturnToArea
        // is filled with the area number, 0 here.
        File.WriteAllText(file, "BackToMainMenu=Zurück\nReturnToArea=Zurück zu {0}\nArea=Gebiet\n");
        try
        {
            Run("click Canvas/Menus/Main/Settings\nframes 2");
            SimpleLocalise.Instance.Locale = "test";
            Assert.Equal("Zurück", Text("Canvas/Menus/Settings/Back/Text"));
            Assert.Equal("Zurück zu 0", Text("Canvas/Menus/Main/Continue/Text"));
            Assert.Equal("Gebiet", SimpleLocalise.Instance.GetString(StrID.Area));
        }
        finally
        {
            // The file is deleted even when an assert fails, so other cases never see this locale.
            File.Delete(file);
        }
    }

    [Fact]
    public void TheAreaTitleGrowsShrinksAndGoes()
    {
        NewGame();
        Transform title = Find("Canvas/LevelTitle(Clone)").transform;
        // The title is expected to be Canvas's first child.
        Assert.Equal(0, Children("Canvas").ToList().IndexOf(title));
        float[] sizes = new float[3];
        // Scale is sampled every 25 frames. The middle sample must be the largest, and the title
        // is gone after 100 frames.
        for (int i = 0; i < 3; i++)
        {
            Run("frames 25");
            sizes[i] = title.localScale.x;
        }
        Run("frames 25");
        Assert.True(sizes[0] < sizes[1] && sizes[2] < sizes[1]);
        Assert.Null(Find("Canvas/LevelTitle(Clone)"));
    }
}
