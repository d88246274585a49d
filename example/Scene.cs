// The host's part: builds the game's scene in code as Unity would load it. Roots are made
// inactive, every field is wired as the inspector would, then the roots are activated.
// Art is left blank; sizes are set only where colliders need them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Static handles the host keeps to the player and the ice plain after Build.
    /// </summary>
    public static PlayerScript Player;
    public static Plain Ice;

    /// <summary>
    /// Root holding every template; Build never activates it, so the templates stay inactive in the
    /// hierarchy and their scripts do not run.
    /// </summary>
    private static Transform prefabs;

    public static void Build()
    {
        Engine.Clear();
        var roots = new List<GameObject>();
        // Parentless objects come out of Make inactive; the list lets Build activate them all at
        // the end.
        GameObject Root(string name, params Type[] types)
        {
            GameObject go = Make(name, null, types);
            roots.Add(go);
            return go;
        }
        prefabs = Root("Prefabs").transform;
        EventSystem events = Root("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
        // The position is set before the roots are activated, so Follow's Start computes its
        // offset from (0, 12, -8).
        Root("Camera", typeof(Follow)).transform.position = new Vector3(0, 12, -8);

        GameObject player = Root("Player", typeof(Rigidbody), typeof(Collider), typeof(InputForce), typeof(ParticleSystem), typeof(AudioSource), typeof(Renderer), typeof(FlashMat), typeof(PlayerScript));
        player.tag = "Player";
        Rigidbody body = player.GetComponent<Rigidbody>();
        // With gravity off and the body kinematic, the player is not moved by physics forces.
        body.useGravity = false;
        body.isKinematic = true;
        Transform turret = Make("Turret", player.transform, typeof(MouseTurret), typeof(Renderer), typeof(FlashMat)).transform;
        Make("Spotlight", player.transform, typeof(Light)).GetComponent<Light>().enabled = false;
        // Four holders each get a child "Engine"; Side is +1 for the Pos ones and -1 for the Neg
        // ones, so EngineToggle lights the Pos engine when its axis reads positive and the Neg one
        // when negative.
        foreach (string side in new[] { "PosX", "NegX", "PosZ", "NegZ" })
            Make("Engine", Make("Engine" + side, player.transform).transform, typeof(Light), typeof(EngineToggle)).GetComponent<EngineToggle>().Side = side.StartsWith("Pos") ? 1 : -1;

        // Three separate AudioSources are added; Make allows duplicate component types.
        GameObject ice = Root("Ice", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(Plain));
        // A RectTransform here makes Make give one to every object built under the canvas.
        GameObject canvas = Root("Canvas", typeof(RectTransform));
        GameObject hud = Make("HUD", canvas.transform);
        hud.SetActive(false);
        GameObject menus = Make("Menus", canvas.transform, typeof(Menu));

        PlayerScript ps = Player = player.GetComponent<PlayerScript>();
        // These casts hold because Make added a RectTransform to each object under the canvas.
        ps.HealthBar = (RectTransform)Make("HealthBar", hud.transform).transform;
        ps.ArmorBar = (RectTransform)Make("ArmorBar", hud.transform).transform;
        ps.ShieldBar = (RectTransform)Make("ShieldBar", hud.transform).transform;
        ps.ScoreText = Label("Score", hud.transform);
        ps.BankText = Label("Bank", hud.transform);
        ps.AreaText = Label("Area", hud.transform);
        ps.Ice = ice.transform;
        ps.UIFrame = canvas.transform;
        ps.InGameHUD = hud;
        ps.MenusObject = menus.GetComponent<Menu>();
        ps.DeathEffectPrefab = Effect("DeathEffect");
        ps.LevelTitlePrefab = Prefab("LevelTitle", typeof(Text), typeof(AreaTitle));
        ps.RestartspawnPrefab = RestartDialog();
        ps.LevelUpPrefab = LevelUpScreen(events);
        GameObject bullet = Prefab("Bullet", typeof(Rigidbody), typeof(Collider), typeof(BulletHit));
        bullet.tag = "Bullet";
        bullet.GetComponent<Rigidbody>().useGravity = false;
        bullet.transform.localScale = new Vector3(.2f, .2f, .2f);
        // The order sets the gun indices 0 to 3 that BuyGun and SelectGun use on the level-up
        // screen; TripleGun gets three barrels at -15, 0 and 15 degrees.
        ps.GunPrefabs = new[] { Gun("SingleGun", bullet, 0), Gun("Spinigun", bullet, 0), Gun("TripleGun", bullet, -15, 0, 15), Gun("BeamGun", bullet, 0) };

        // the ice plain, its tiles and its enemies
        Plain plain = Ice = ice.GetComponent<Plain>();
        plain.Player = player.transform;
        plain.UICanvas = Make("Radar", hud.transform).transform;
        plain.TimerText = Label("Timer", hud.transform);
        plain.PlanePrefab = Prefab("Plane").transform;
        plain.ChainReactionPrefab = Effect("ChainReaction").transform;
        plain.PointerPrefab = (RectTransform)Make("Pointer", prefabs, typeof(Image)).transform;
        // Trigger collider, so it overlaps rather than pushes; Damage 10 within a scale-2 volume.
        GameObject explosion = Prefab("Explosion", typeof(Collider), typeof(DamageField), typeof(DieOutOfRange));
        explosion.GetComponent<Collider>().isTrigger = true;
        explosion.GetComponent<DamageField>().Damage = 10;
        explosion.GetComponent<DieOutOfRange>().Range = 30;
        explosion.transform.localScale = new Vector3(2, 2, 2);
        GameObject shot = Prefab("Shot", typeof(Collider), typeof(DamageField), typeof(Tracker), typeof(DieOutOfRange));
        shot.GetComponent<Collider>().isTrigger = true;
        shot.GetComponent<DamageField>().Damage = 2;
        shot.GetComponent<DieOutOfRange>().Range = 25;
        shot.transform.localScale = new Vector3(.3f, .3f, .3f);
        GameObject debris = Effect("Debris");
        // Sixteen pipe tiles and six each of turret and peripipe tiles; the loops below fill
        // exactly these sizes.
        plain.TilePrefabs = new Transform[16];
        plain.TurretPrefabs = new Transform[6];
        plain.PeripipePrefabs = new Transform[6];
        for (int i = 0; i < 16; i++) plain.TilePrefabs[i] = Tile("Pipe" + i, debris);
        for (int i = 0; i < 6; i++)
        {
            plain.PeripipePrefabs[i] = Tile("Peripipe" + i, debris);
            plain.TurretPrefabs[i] = Tile("Turret" + i, debris, typeof(Spawner));
            Spawner guns = plain.TurretPrefabs[i].GetComponent<Spawner>();
            guns.Prefab = shot;
            // The interval shortens with the index: turret 0 fires every 5 s, turret 5 every 3.75
            // s, before Spawner applies its shared multiplier.
            guns.Interval = 5 - i * .25f;
            guns.Range = 12;
        }
        plain.CorePrefab = Tile("Core", debris);
        plain.BossCorePrefab = Tile("BossCore", debris);
        plain.BossCorePrefab.GetComponent<Destructible>().Health = 5;
        GameObject bomblet = Prefab("Bomblet", typeof(Rigidbody), typeof(Collider), typeof(Bomblet), typeof(Renderer), typeof(FlashMat));
        // The template's collider starts disabled.
        bomblet.GetComponent<Collider>().enabled = false;
        bomblet.GetComponent<Bomblet>().ExplodePrefab = explosion;
        bomblet.transform.localScale = new Vector3(.3f, .3f, .3f);
        GameObject bomber = Prefab("Bomber", typeof(Rigidbody), typeof(Collider), typeof(Crasher), typeof(Destructible), typeof(DieOutOfRange), typeof(Renderer), typeof(FlashMat));
        bomber.GetComponent<Rigidbody>().useGravity = false;
        bomber.GetComponent<Crasher>().ExplodePrefab = explosion;
        bomber.GetComponent<Destructible>().Health = 2;
        bomber.GetComponent<DieOutOfRange>().Range = 40;
        bomber.transform.localScale = new Vector3(1, .5f, 1);
        // A spawner riding under the bomber, 2 units below it, dropping bomblets every 1.5 s while
        // the target is within 15.
        Spawner hatch = Make("Hatch", bomber.transform, typeof(Spawner)).GetComponent<Spawner>();
        hatch.transform.localPosition = new Vector3(0, -2, 0);
        hatch.Prefab = bomblet;
        hatch.Interval = 1.5f;
        hatch.Range = 15;
        plain.BomberPrefabs = new[] { bomber.transform };

        // the menus
        Menu menu = ps.MenusObject;
        GameObject main = menu.MainPanel = Make("Main", menus.transform);
        GameObject pause = menu.PausePanel = Make("Pause", menus.transform);
        GameObject settings = menu.SettingsPanel = Make("Settings", menus.transform);
        // Only the main panel starts visible.
        pause.SetActive(false);
        settings.SetActive(false);
        Button(main.transform, "NewGame").onClick.AddListener(() => ps.StartGame(0));
        // The same StartGame is used with 0 for a new game and -1 for continue.
        Button(main.transform, "Continue").onClick.AddListener(() => ps.StartGame(-1));
        Label("Text", main.transform.Find("Continue"));
        // The button is found again by name because Button's return value was used for the
        // listener.
        ps.ContinueButton = main.transform.Find("Continue").gameObject;
        // Settings opened from the main or pause panel hides the panel it came from.
        Button(main.transform, "Settings").onClick.AddListener(() => { main.SetActive(false); settings.SetActive(true); });
        Button(pause.transform, "Settings").onClick.AddListener(() => { pause.SetActive(false); settings.SetActive(true); });
        Button(pause.transform, "Exit").onClick.AddListener(ps.Exit);
        ps.EndOfDemo = Make("EndOfDemo", menus.transform, typeof(Text));
        ps.EndOfDemo.SetActive(false);

        Transform s = settings.transform;
        Button(s, "Back").gameObject.AddComponent<SettingsExit>().menu = menu;
        Label("Text", s.Find("Back"));
        Make("AutoFire", s, typeof(Toggle), typeof(AutoFireTracker)).GetComponent<Toggle>().onValueChanged.AddListener(menu.SetAutoFire);
        Make("Fullscreen", s, typeof(Toggle), typeof(ScreenMode)).GetComponent<Toggle>().onValueChanged.AddListener(menu.SetFullScreen);
        Slider music = Make("Music", s, typeof(Slider)).GetComponent<Slider>();
        // The value is set before any listener is added, so this first value fires none of them.
        music.value = 1;
        music.onValueChanged.AddListener(menu.SetMusicVolume);
        // Listeners run in the order added, so Menu.MusicVolume is already updated when
        // MusicVolChanged runs.
        music.onValueChanged.AddListener(v => plain.MusicVolChanged());
        ControlsMenu controls = ControlsScreen(s, ps);
        Button(s, "ConfigureControls").onClick.AddListener(controls.InitControls);
        // The minimum is lowered to -1 so the slider can show negative values.
        Make("AxisSlider", s, typeof(Slider), typeof(AxisSlider)).GetComponent<Slider>().minValue = -1;
        Text axisName = s.Find("AxisSlider").GetComponent<AxisSlider>().AxisName = Label("AxisName", s.Find("AxisSlider"));
        axisName.text = "Axis1";
        Make("ButtonLight", s, typeof(Image), typeof(ButtonLight));

        foreach (GameObject root in roots)
            if (root.transform != prefabs) root.SetActive(true);
    }

    private static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name);
        // Only parentless objects are turned off; a child keeps its own active flag and is
        // inactive in the hierarchy while its root is.
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent, false);
        // && binds before ||: a RectTransform is added when any ancestor has one, or when Text or
        // Image is asked for, and before the other components so they find it.
        if (parent != null && parent.GetComponentInParent<RectTransform>() != null || Array.IndexOf(types, typeof(Text)) >= 0 || Array.IndexOf(types, typeof(Image)) >= 0)
            go.AddComponent<RectTransform>();
        // Components are added in the order given; duplicates are allowed.
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    private static GameObject Prefab(string name, params Type[] types) => Make(name, prefabs, types);

    private static GameObject Effect(string name)
    {
        // Effects are templates that carry only a DieOutOfRange, set to range 30.
        GameObject effect = Prefab(name, typeof(DieOutOfRange));
        effect.GetComponent<DieOutOfRange>().Range = 30;
        return effect;
    }

    private static Text Label(string name, Transform parent) => Make(name, parent, typeof(Text)).GetComponent<Text>();

    private static Button Button(Transform parent, string name) => Make(name, parent, typeof(Button)).GetComponent<Button>();

    private static Transform Tile(string name, GameObject debris, params Type[] more)
    {
        // Every tile has a collider, health and a flashing renderer; extra types come after, and
        // each tile is scaled to 4 by 1 by 4.
        GameObject tile = Prefab(name, typeof(Collider), typeof(Destructible), typeof(Renderer), typeof(FlashMat));
        foreach (Type t in more) tile.AddComponent(t);
        tile.GetComponent<Destructible>().DeathEffectPrefab = debris;
        tile.transform.localScale = new Vector3(4, 1, 4);
        return tile.transform;
    }

    // a gun: a barrel for each angle, each firing the bullet from clear of the tank
    private static GameObject Gun(string name, GameObject bullet, params float[] angles)
    {
        GameObject gun = Prefab(name);
        foreach (float angle in angles)
        {
            Transform barrel = Make("Barrel", gun.transform, typeof(Shoot)).transform;
            barrel.localRotation = Quaternion.Euler(0, angle, 0);
            // The barrel sits one unit out along its own rotated forward, e.g. at 15 degrees about
            // (0.26, 0, 0.97) from the gun's centre.
            barrel.localPosition = barrel.localRotation * new Vector3(0, 0, 1);
            barrel.GetComponent<Shoot>().BulletPrefab = bullet;
        }
        return gun;
    }

    private static GameObject RestartDialog()
    {
        // RectTransform is asked for here because the prefabs root has none, so Make would not add
        // one; the dialog's children then get one through their parent.
        GameObject dialog = Prefab("RestartOrRespawn", typeof(RectTransform));
        Label("TankCostText", dialog.transform);
        Button(Make("Restart", dialog.transform).transform, "RestartButton");
        Button(Make("QuitPanel", dialog.transform).transform, "ExitButton");
        Button(Make("Respawn", dialog.transform).transform, "RespawnButton");
        Make("NoRespawn", dialog.transform, typeof(Text));
        return dialog;
    }

    private static GameObject LevelUpScreen(EventSystem events)
    {
        GameObject screen = Prefab("LevelUp", typeof(RectTransform), typeof(CompleteLevel));
        Transform t = screen.transform;
        CompleteLevel cl = screen.GetComponent<CompleteLevel>();
        cl.EventSys = events;
        cl.HeadingText = Label("Heading", t);
        cl.ScoreText = Label("Score", t);
        cl.HullRepairText = Label("HullRepair", t);
        cl.ArmorRepairText = Label("ArmorRepair", t);
        cl.ShieldRepairText = Label("ShieldRepair", t);
        cl.TimeAmountText = Label("TimeAmount", t);
        cl.NetText = Label("Net", t);
        (cl.RefundButton = Button(t, "Refund")).onClick.AddListener(cl.Refund);
        // The refund button starts hidden.
        cl.RefundButton.gameObject.SetActive(false);
        (cl.NextLevelButton = Button(t, "NextArea")).onClick.AddListener(cl.NextLevel);
        Button(t, "Retry").onClick.AddListener(cl.Retry);
        cl.TopSlider = Make("Top", t, typeof(SlidePanel)).GetComponent<SlidePanel>();
        cl.MiddleSlider = Make("Middle", t, typeof(SlidePanel)).GetComponent<SlidePanel>();
        (cl.DefensesButton = Button(cl.TopSlider.transform, "Defenses")).onClick.AddListener(() => cl.MiddleSlider.SlideTo(0));
        Transform m = cl.MiddleSlider.transform;
        cl.NewArmorFrame = Make("NewArmor", m);
        (cl.NewArmorButton = Button(cl.NewArmorFrame.transform, "Buy")).onClick.AddListener(cl.BuyArmor);
        cl.ArmorButton = Button(m, "Armor");
        cl.ArmorUpgradesFrame = Upgrades(m, "ArmorUpgrades", Upg.ArmorStrength, Upg.ArmorRepair, Upg.ArmorWeight);
        cl.NewShieldFrame = Make("NewShield", m);
        (cl.NewShieldButton = Button(cl.NewShieldFrame.transform, "Buy")).onClick.AddListener(cl.BuyShield);
        cl.ShieldButton = Button(m, "Shield");
        cl.ShieldUpgradesFrame = Upgrades(m, "ShieldUpgrades", Upg.ShieldStrength, Upg.ShieldRegen, Upg.AandSPenalty);
        // The single gun gets no buy button, only a Select wired to gun 0.
        Button(Upgrades(m, "SingleGun", Upg.SingleRateOfFire, Upg.SingleDamage, Upg.SingleLifetime).transform, "Select").onClick.AddListener(() => cl.SelectGun(0));
        cl.NewSpinigunFrame = Make("NewSpinigun", m);
        (cl.NewSpinigunButton = Button(cl.NewSpinigunFrame.transform, "Buy")).onClick.AddListener(() => cl.BuyGun(1));
        (cl.SpinigunButton = Button(m, "Spinigun")).onClick.AddListener(() => cl.SelectGun(1));
        cl.SpinigunFrame = Upgrades(m, "SpinigunUpgrades", Upg.SpiniRateOfFire, Upg.SpiniDamage, Upg.SpiniLifetime);
        cl.NewTripleGunFrame = Make("NewTripleGun", m);
        (cl.NewTripleGunButton = Button(cl.NewTripleGunFrame.transform, "Buy")).onClick.AddListener(() => cl.BuyGun(2));
        (cl.TripleGunButton = Button(m, "TripleGun")).onClick.AddListener(() => cl.SelectGun(2));
        cl.TripleGunFrame = Upgrades(m, "TripleGunUpgrades", Upg.TripleRateOfFire, Upg.TripleDamage, Upg.TripleLifetime);
        cl.BeamGunFrame = Make("BeamGun", m);
        // The beam gun frame nests its buy panel and its upgrade panel.
        cl.BeamGunPanel = Make("NewBeamGun", cl.BeamGunFrame.transform);
        (cl.NewBeamGunButton = Button(cl.BeamGunPanel.transform, "Buy")).onClick.AddListener(() => cl.BuyGun(3));
        cl.BeamDamagePanel = Upgrades(cl.BeamGunFrame.transform, "BeamUpgrades", Upg.BeamDamage);
        Button(cl.BeamDamagePanel.transform, "Select").onClick.AddListener(() => cl.SelectGun(3));
        // The core upgrades frame is built but not stored on CompleteLevel.
        Upgrades(m, "Core", Upg.HullStrength, Upg.TurretTurnRate, Upg.CoreDrag, Upg.CorePower, Upg.CoreMass);
        return screen;
    }

    // a frame holding an upgrade panel for each type
    private static GameObject Upgrades(Transform parent, string name, params Upg[] types)
    {
        GameObject frame = Make(name, parent);
        foreach (Upg type in types)
        {
            // Each panel is named after its upgrade, e.g. Upg.ArmorStrength gives "ArmorStrength".
            UpgradePanel panel = Make(type.ToString(), frame.transform, typeof(UpgradePanel)).GetComponent<UpgradePanel>();
            panel.Type = type;
            panel.ValueText = Label("Value", panel.transform);
            panel.CostText = Label("Cost", panel.transform);
            panel.BuyButton = Button(panel.transform, "Buy");
        }
        return frame;
    }

    private static ControlsMenu ControlsScreen(Transform settings, PlayerScript ps)
    {
        ControlsMenu cm = Make("Controls", settings, typeof(ControlsMenu)).GetComponent<ControlsMenu>();
        Transform t = cm.transform;
        cm.Player = ps;
        cm.GetKeyPrefab = Prefab("PressKey", typeof(Text), typeof(GetKeyUI));
        Dropdown Choice(Transform parent, string name, params string[] options)
        {
            Dropdown d = Make(name, parent, typeof(Dropdown)).GetComponent<Dropdown>();
            d.AddOptions(new List<string>(options));
            return d;
        }
        Toggle Check(Transform parent, string name) => Make(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        Choice(t, "ControllerDropdown", "None/Any/All").onValueChanged.AddListener(cm.StickChanged);
        Dropdown preset = Choice(t, "PresetDropdown", "Default", "XBox360", "PS4", "Custom");
        preset.value = 3;       // Custom, as ControlsMenu starts
        // The listener is attached after the value is set, so setting it does not call
        // PresetChanged.
        preset.onValueChanged.AddListener(cm.PresetChanged);
        Transform panel = Make("ControlPanel", t).transform;
        Choice(panel, "ControlDropdown", "MoveX", "MoveY", "TurretX", "TurretY", "Fire", "SwapGuns", "Pause").onValueChanged.AddListener(v => cm.UpdateControls());
        Check(panel, "IgnoreNegToggle").onValueChanged.AddListener(cm.IgnoreNegChanged);
        Text pos = Label("PosKeysText", panel), neg = Label("NegKeysText", panel);
        Button(pos.transform, "AddPosKeyButton").onClick.AddListener(cm.AddPosKey);
        Button(pos.transform, "RemovePosKeyButton").onClick.AddListener(cm.RemovePosKey);
        Button(neg.transform, "AddNegKeyButton").onClick.AddListener(cm.AddNegKey);
        Button(neg.transform, "RemoveNegKeyButton").onClick.AddListener(cm.RemoveNegKey);
        var axes = new List<string> { "None" };
        // Seventeen options: index 0 is "None", indices 1 to 16 are "Axis1" to "Axis16".
        for (int i = 1; i <= 16; i++) axes.Add("Axis" + i);
        for (int i = 0; i < 4; i++)
        {
            // A copy per pass, so each lambda captures its own index 0 to 3 rather than the loop
            // variable.
            int axis = i;
            Choice(panel, "Axis" + i + "Dropdown", axes.ToArray()).onValueChanged.AddListener(v => cm.AxisChanged(axis));
            Check(panel, "Axis" + i + "InvertToggle").onValueChanged.AddListener(v => cm.AxisChanged(axis));
        }
        return cm;
    }
}
