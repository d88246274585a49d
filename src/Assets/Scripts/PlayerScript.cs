using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour, IUpgradeable, ILocalised
{
    public static bool UIActive = true;
    public static bool Paused = false;
    public UpgradedValues Upgs;

    protected bool levelOver = true;
    public int RespawnCost = 200;
    public GunFlags GunsOwned = GunFlags.SingleGun;

    public RectTransform HealthBar, ArmorBar, ShieldBar;
    public Text ScoreText, BankText, AreaText;
    public Transform Ice, UIFrame;
    public GameObject DeathEffectPrefab, RestartspawnPrefab, LevelUpPrefab, LevelTitlePrefab, InGameHUD, ContinueButton, EndOfDemo;
    public GameObject[] GunPrefabs;
    public Menu MenusObject;
    protected UserControl turretX;
    protected UserControl turretY;
    protected UserControl moveX;
    protected UserControl moveY;
    protected UserControl fire;
    protected UserControl swapGuns;
    protected UserControl pause;
    private string presetSuffix = string.Empty;

    private Light spotlight;

    public UserControl TurretX { get { return turretX; } }
    public UserControl TurretY { get { return turretY; } }
    public UserControl MoveX { get { return moveX; } }
    public UserControl MoveY { get { return moveY; } }
    public UserControl Fire { get { return fire; } }
    public UserControl SwapGuns { get { return swapGuns; } }
    public UserControl Pause { get { return pause; } }
    protected int timeLeft;
    private float HealthBarW = 0.33f;
    private float ArmorBarW = 0.67f;
    public bool LevelOver { get { return levelOver; } }
    public int TimeLeft { get { return timeLeft; } }

    protected GunType gunType;
    private GameObject gunObject;
    public GunType GunType
    {
        set
        {
            if (value < GunType.SingleGun || value > GunType.BeamGun) return;
            if (value == gunType) return;
            if ((GunsOwned & ((GunFlags)(1 << ((int)value)))) == 0) return;
            gunType = value;
            if (gunObject != null) Destroy(gunObject);
            gunObject = Instantiate(GunPrefabs[(int)gunType], turret.transform);
            switch (gunType)
            {
                case GunType.SingleGun:
                    gunObject.BroadcastMessage("SetRateOfFire", Upgs[Upg.SingleRateOfFire], SendMessageOptions.DontRequireReceiver);
                    gunObject.BroadcastMessage("SetDamage", Upgs[Upg.SingleDamage], SendMessageOptions.DontRequireReceiver);
                    gunObject.BroadcastMessage("SetLifetime", Upgs[Upg.SingleLifetime], SendMessageOptions.DontRequireReceiver);
                    break;
                case GunType.Spinigun:
                    gunObject.BroadcastMessage("SetRateOfFire", Upgs[Upg.SpiniRateOfFire], SendMessageOptions.DontRequireReceiver);
                    gunObject.BroadcastMessage("SetDamage", Upgs[Upg.SpiniDamage], SendMessageOptions.DontRequireReceiver);
                    gunObject.BroadcastMessage("SetLifetime", Upgs[Upg.SpiniLifetime], SendMessageOptions.DontRequireReceiver);
                    break;
                case GunType.TripleGun:
                    gunObject.BroadcastMessage("SetRateOfFire", Upgs[Upg.TripleRateOfFire], SendMessageOptions.DontRequireReceiver);
                    gunObject.BroadcastMessage("SetDamage", Upgs[Upg.TripleDamage], SendMessageOptions.DontRequireReceiver);
                    gunObject.BroadcastMessage("SetLifetime", Upgs[Upg.TripleLifetime], SendMessageOptions.DontRequireReceiver);
                    break;
                case GunType.BeamGun:
                    gunObject.BroadcastMessage("SetDamage", Upgs[Upg.BeamDamage], SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }
        get { return gunType; }
    }
    public bool BeamGunUnlocked { get { return beamGunUnlocked; } } private bool beamGunUnlocked;

    private int score;
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            ScoreText.text = score.ToString();
        }
    }
    private int bank;
    public int Bank
    {
        get { return bank; }
        set
        {
            bank = value;
            BankText.text = bank.ToString();
        }
    }
    private int level;
    public int Level { get { return level; } }

    private float currentHealth;
    public float Health { get { return currentHealth; } }
    private float currentArmor;
    public float Armor { get { return currentArmor; } }
    private float armorWear;
    public float ArmorWear { get { return armorWear; } }
    private float currentShield;
    public float Shield { get { return currentShield; } }
    private float shieldWear;
    public float ShieldWear { get { return shieldWear; } }
    private int respawns;
    public int Respawns { get { return respawns; } }

    private AudioSource klaxon;
    public bool KlaxonOn { get { return klaxon.isPlaying; } }
    private float armorLimit;
    private float shieldLimit;
    private float lastUpdateTime;
    private bool charging;
    private ParticleSystem.EmissionModule smoke;
    private GameObject turret, restartDialog, death;
    private Rigidbody body;
    private InputForce engine;
    private Plain icePlain;

    private void Awake()
    {
        Upgs = new UpgradedValues(this);

        moveX = new UserControl("MoveX");
        moveY = new UserControl("MoveY");
        turretX = new UserControl("TurretX");
        turretY = new UserControl("TurretY");
        fire = new UserControl("Fire", true);
        swapGuns = new UserControl("SwapGuns");
        pause = new UserControl("Pause", true);

        turret = transform.Find("Turret").gameObject;
        spotlight = transform.Find("Spotlight").GetComponent<Light>();
        smoke = GetComponent<ParticleSystem>().emission;

        klaxon = GetComponent<AudioSource>();
        body = GetComponent<Rigidbody>();
        engine = GetComponent<InputForce>();

#if UNITY_STANDALONE_LINUX
        presetSuffix = "-Linux";
#endif
    }

    private void OnEnable()
    {
        UpgradePanel.PlayerToUpgrade = this;
        Spawner.Target = transform;
        Follow.Target = transform;
        Tracker.Target = transform;
        DieOutOfRange.Target = transform;
    }
    
    // Use this for initialization
    private void Start()
    {
        icePlain = Ice.GetComponent<Plain>();
        MouseTurret mt = turret.GetComponent<MouseTurret>();
        FetchControls("Default");
        mt.TurretX = turretX;
        mt.TurretY = turretY;
        engine.MoveX = moveX;
        engine.MoveY = moveY;
        Shoot.Fire = fire;
        transform.Find("EnginePosX/Engine").GetComponent<EngineToggle>().Axis = moveX;
        transform.Find("EngineNegX/Engine").GetComponent<EngineToggle>().Axis = moveX;
        transform.Find("EnginePosZ/Engine").GetComponent<EngineToggle>().Axis = moveY;
        transform.Find("EngineNegZ/Engine").GetComponent<EngineToggle>().Axis = moveY;
        SimpleLocalise.Instance.Register(this, StrID.ReturnToArea);
        Load();
        lastUpdateTime = Time.time;

    }
    public void FetchControls(string name)
    {
        TextAsset preset = (TextAsset)Resources.Load(name + presetSuffix + ".preset");
        if (preset == null) preset = (TextAsset)Resources.Load(name + ".preset");
        if (preset != null)
        {
            using (StreamReader sr = new StreamReader(new MemoryStream(Encoding.Default.GetBytes(preset.text))))
            {
                string stick = sr.ReadLine();
                UserControl temp = new UserControl("temp");
                while (!sr.EndOfStream)
                {
                    temp.Read(sr);
                    switch (temp.Name)
                    {
                        case "MoveX":
                            moveX.Copy(temp);
                            break;
                        case "MoveY":
                            moveY.Copy(temp);
                            break;
                        case "TurretX":
                            turretX.Copy(temp);
                            break;
                        case "TurretY":
                            turretY.Copy(temp);
                            break;
                        case "Fire":
                            fire.Copy(temp);
                            break;
                        case "SwapGuns":
                            swapGuns.Copy(temp);
                            break;
                        case "Pause":
                            pause.Copy(temp);
                            break;
                    }
                }
                sr.Close();
                if (!string.IsNullOrEmpty(stick))
                {
                    int n = 1;
                    string[] joysticks = Input.GetJoystickNames();
                    UserControl.StickNumber = 0;
                    for (int i = 0; UserControl.StickNumber == 0 && i < joysticks.Length; ++i)
                    {
                        if (!string.IsNullOrEmpty(joysticks[i]))
                        {
                            if (joysticks[i] == stick)
                            {
                                UserControl.StickNumber = n;
                                ControlsMenu.StickName = stick;
                            }
                            else ++n;
                        }
                    }
                }
                MenusObject.gameObject.BroadcastMessage("PresetLoaded", name, SendMessageOptions.DontRequireReceiver);

            }
        }
        Resources.UnloadUnusedAssets();
    }
    private void Load()
    {
        PlayerFile pf = new PlayerFile();
        if (pf.Loaded)
        {
            Menu.Difficulty = pf.Difficulty;
            Upgs.Copy(pf.Upgs);
            RespawnCost = pf.RespawnCost;
            GunsOwned = pf.GunsOwned;
            gunType = pf.gunType;
            beamGunUnlocked = pf.beamGunUnlocked;
            bank = pf.bank;
            level = pf.level;
            if (!string.IsNullOrEmpty(ControlsMenu.StickName))
            {
                int n = 1;
                string[] joysticks = Input.GetJoystickNames();
                UserControl.StickNumber = 0;
                for (int i = 0; UserControl.StickNumber == 0 && i < joysticks.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(joysticks[i]))
                    {
                        if (joysticks[i] == ControlsMenu.StickName) UserControl.StickNumber = n;
                        else ++n;
                    }
                }
            }
            moveX.Copy(pf.MoveX);
            moveY.Copy(pf.MoveY);
            turretX.Copy(pf.TurretX);
            turretY.Copy(pf.TurretY);
            fire.Copy(pf.Fire);
            swapGuns.Copy(pf.SwapGuns);
            pause.Copy(pf.Pause);
        }
        else
        {
            Menu.Difficulty = 1;
            NewTank();
        }

        if (level > 0)
        {
            if (level > 2) level = 2;
            (ContinueButton.transform.Find("Text").GetComponent<Text>()).text = string.Format(SimpleLocalise.Instance.GetString(StrID.ReturnToArea), level);
            ContinueButton.SetActive(true);
        }
        else ContinueButton.SetActive(false);
        MenusObject.gameObject.BroadcastMessage("PlayerLoaded", SendMessageOptions.DontRequireReceiver);
    }

    public void Save()
    {
        if (!Directory.Exists(Application.persistentDataPath)) Directory.CreateDirectory(Application.persistentDataPath);
        new PlayerFile(this).Save();
        if (File.Exists(Application.persistentDataPath + "/custom.preset.txt"))
            File.Delete(Application.persistentDataPath + "/custom.preset.txt");
        using (StreamWriter sw = File.CreateText(Application.persistentDataPath + "/custom.preset.txt"))
        {
            sw.WriteLine(ControlsMenu.StickName);
            moveX.Write(sw);
            moveY.Write(sw);
            turretX.Write(sw);
            turretY.Write(sw);
            fire.Write(sw);
            swapGuns.Write(sw);
            pause.Write(sw);
            sw.Flush();
            sw.Close();
        }
    }

    private void NewTank()
    {
        Upgs = new UpgradedValues(this);
        RespawnCost = 200;
        timeLeft = 0;
        GunsOwned = GunFlags.SingleGun;
        gunType = GunType.SingleGun;
        beamGunUnlocked = false;
        score = bank = level = 0;
        ContinueButton.SetActive(false);
        respawns = 0;
        charging = false;
        foreach (Upg u in (Upg[])Enum.GetValues(typeof(Upg)))
        {
            UpgradePanel.Levels[u] = 0;
            UpdateCallback(u, Upgs[u]);
        }
    }

    public void StartGame(int startLevel)
    {
        Save();
        if (startLevel >= 0) level = startLevel;
        if (level == 0) NewTank();
        Reset();
        body.mass = Upgs[Upg.CoreMass] + (Upgs[Upg.CorePower] / 100) + (Upgs[Upg.ArmorStrength] * Upgs[Upg.ArmorWeight] / 10);
        engine.ForceApplied = Upgs[Upg.CorePower];
        ScaleHealthGauges();
        HealAll();
        BankText.text = bank.ToString();
        ScoreText.text = score.ToString();
        MenusObject.gameObject.SetActive(UIActive = false);
        spotlight.enabled = true;
        InGameHUD.SetActive(true);
        RefreshGun();
        LevelTitle();
        levelOver = false;
        icePlain.NewLevel(level);
}

    private void RefreshGun()
    {
        GunType temp = gunType;
        gunType = GunType.Invalidate;
        GunType = temp;
    }

    public void StopGame()
    {
        body.isKinematic = true;
        spotlight.enabled = false;
        InGameHUD.SetActive(false);
        icePlain.StopGame();
        levelOver = true;
        Save();
        if (gunObject != null)
        {
            Destroy(gunObject);
            gunObject = null;
        }
        Paused = false;
        Time.timeScale = 1;
        UIActive = true;
        HealAll();
    }

    private void Update()
    {
        float t = Time.time - lastUpdateTime;

        if (Input.GetKeyDown(KeyCode.Escape) || pause.GetJustPressed())
        {
            if (!UIActive)
            {
                if (Paused)
                {
                    MenusObject.gameObject.SetActive(Paused = false);
                    Time.timeScale = 1;
                }
                else
                {
                    MenusObject.ToPause();
                    MenusObject.gameObject.SetActive(Paused = true);
                    Time.timeScale = 0;
                }
            }
        }
        if (currentHealth > 0 && !Paused)
        {
            float a = currentArmor, s = currentShield;
            if ((currentArmor += t * Upgs[Upg.ArmorRepair]) > armorLimit)
                currentArmor = armorLimit;
            if (moveX.GetValue() == 0 && moveY.GetValue() == 0)
            {
                if (!charging) charging = true;
                else if ((currentShield += t * Upgs[Upg.ShieldRegen]) > shieldLimit)
                    currentShield = shieldLimit;
            }
            else charging = false;
            if (currentArmor != a || currentShield != s) UpdateHealth();

            if (swapGuns.GetJustPressed())
            {
                int g = (int)gunType;
                do
                {
                    if (++g > (int)GunType.BeamGun) g = 0;
                } while (((int)GunsOwned & (1 << g)) == 0);
                GunType = (GunType)g;
            }
            else if (swapGuns.GetNegJustPressed())
            {
                int g = (int)gunType;
                do
                {
                    if (--g < 0) g = (int)GunType.BeamGun;
                } while (((int)GunsOwned & (1 << g)) == 0);
                GunType = (GunType)g;
            }

            if (Input.GetKeyDown(KeyCode.Alpha1) && (GunsOwned & GunFlags.SingleGun) == GunFlags.SingleGun) GunType = GunType.SingleGun;
            if (Input.GetKeyDown(KeyCode.Alpha2) && (GunsOwned & GunFlags.Spinigun) == GunFlags.Spinigun) GunType = GunType.Spinigun;
            if (Input.GetKeyDown(KeyCode.Alpha3) && (GunsOwned & GunFlags.TripleGun) == GunFlags.TripleGun) GunType = GunType.TripleGun;
            if (Input.GetKeyDown(KeyCode.Alpha4) && (GunsOwned & GunFlags.BeamGun) == GunFlags.BeamGun) GunType = GunType.BeamGun;
        } // if not paused or dead
        lastUpdateTime = Time.time;
    }

    //Take damage, to wit
    public void Damage(float hit)
    {
        if (currentHealth <= 0) return;
        hit += (Menu.Difficulty - 1) * hit;
        if (currentShield >= hit)
        {
            shieldWear += hit;
            currentShield -= hit;
            BroadcastMessage("FlashMat", Color.blue);
            hit = 0;
        }
        else
        {
            shieldWear += currentShield;
            hit -= currentShield;
            currentShield = 0;
            if (currentArmor >= hit)
            {
                armorWear += hit;
                currentArmor -= hit;
                BroadcastMessage("FlashMat", Color.yellow);
                hit = 0;
            }
            else
            {
                armorWear += currentArmor;
                hit -= currentArmor;
                currentArmor = 0;
            }
        }
        if (hit > 0)
        {
            currentHealth -= hit;
            BroadcastMessage("FlashMat", Color.red);
        }
        UpdateHealth();
    }

    public void ScaleHealthGauges()
    {
        HealthBarW = 0.3333f;
        ArmorBarW = 0.6667f;
        if (shieldLimit == 0f)
        {
            HealthBarW = .5f;
            ArmorBarW = 1;
            ShieldBar.anchorMax = Vector2.zero;
        }
        if (armorLimit == 0)
        {
            HealthBarW = Upgs[Upg.ShieldStrength] == 0 ? 1 : .5f;
            ArmorBar.anchorMax = Vector2.zero;
        }
    }

    public void HealAll()
    {
        currentHealth = Upgs[Upg.HullStrength];
        currentArmor = armorLimit;
        currentShield = shieldLimit;
        UpdateHealth();
    }

    public void UpdateHealth()
    {
        float percent = currentHealth / Upgs[Upg.HullStrength] * 100;
        smoke.rateOverTime = 100 - percent;
        if (percent < 30 && currentArmor < 5 && currentShield < 5)
        {
            klaxon.volume = .3f - percent / 150;
            klaxon.pitch = 1.5f - percent / 60;
            if (!klaxon.isPlaying) klaxon.Play();
        }
        else
        {
            if (klaxon.isPlaying) klaxon.Stop();
        }
        if (shieldLimit != 0) ShieldBar.anchorMax = new Vector2(1, 1 - (shieldLimit - currentShield) / shieldLimit);
        if (armorLimit != 0) ArmorBar.anchorMax = new Vector2(ArmorBarW, 1 - (armorLimit - currentArmor) / armorLimit);
        HealthBar.anchorMax = new Vector2(HealthBarW, 1 - (Upgs[Upg.HullStrength] - currentHealth) / Upgs[Upg.HullStrength]);
        if (currentHealth <= 0)
        {
            if (klaxon.isPlaying) klaxon.Stop();
            body.isKinematic = true;
            death = Instantiate(DeathEffectPrefab, turret.transform.position, turret.transform.rotation);
            turret.SetActive(false);
            smoke.rateOverTime = 0;
            Spawner.Active = false;
            Invoke("RestartOrRespawn", .5f);
        }
    }

    private void RestartOrRespawn()
    {
        if (klaxon.isPlaying) klaxon.Stop();
        restartDialog = Instantiate(RestartspawnPrefab, UIFrame);
        UIActive = true;
        (restartDialog.transform.Find("TankCostText").GetComponent<Text>()).text = RespawnCost.ToString();
        Button restartButton = restartDialog.transform.Find("Restart/RestartButton").GetComponent<Button>();
        restartButton.onClick.AddListener(Restart);
        restartButton.Select();
        restartDialog.transform.Find("QuitPanel/ExitButton").GetComponent<Button>().onClick.AddListener(Exit);
        GameObject respawn = restartDialog.transform.Find("Respawn").gameObject, noRespawn = restartDialog.transform.Find("NoRespawn").gameObject;
        if (score + bank < RespawnCost)
        {
            respawn.SetActive(false);
            noRespawn.SetActive(true);
        }
        else
        {
            respawn.SetActive(true);
            noRespawn.SetActive(false);
            respawn.transform.Find("RespawnButton").GetComponent<Button>().onClick.AddListener(Respawn);
        }
    }

    private void Reset()
    {
        if (death != null) Destroy(death);
        klaxon.Stop();
        icePlain.Reset();
        Spawner.Active = true;
        transform.position = new Vector3(0, 0.3f, 0);
        currentHealth = Upgs[Upg.HullStrength];
        currentArmor = armorLimit;
        currentShield = shieldLimit;
        UpdateHealth();
        lastUpdateTime = Time.time;
        charging = false;
        turret.SetActive(true);
        body.isKinematic = false;
    }

    public void Respawn()
    {
        if (restartDialog != null)
        {
            Destroy(restartDialog);
            restartDialog = null;
        }
        UIActive = false;
        if ((score -= RespawnCost) < 0)
        {
            bank += score;
            score = 0;
        }
        BankText.text = bank.ToString();
        ScoreText.text = score.ToString();
        ++respawns;
        Reset();
    }

    public void Restart()
    {
        if (restartDialog != null)
        {
            Destroy(restartDialog);
            restartDialog = null;
        }
        UIActive = false;
        shieldWear = armorWear = score = 0;
        ScoreText.text = "0";
        respawns = 0;
        Reset();
        icePlain.ClearMap();
        LevelTitle();
        icePlain.NewLevel(level);
        levelOver = false;
    }

    public void Exit()
    {
        if (restartDialog != null)
        {
            Destroy(restartDialog);
            restartDialog = null;
        }
        StopGame();
        Reset();
        UIActive = true;
        MenusObject.gameObject.SetActive(true);
        MenusObject.ToMain();
    }

    private void LevelTitle()
    {
        Text newTitle = Instantiate(LevelTitlePrefab, UIFrame).GetComponent<Text>();
        newTitle.transform.SetSiblingIndex(0);
        newTitle.text = SimpleLocalise.Instance.GetString(StrID.Area) + " " + level.ToString();
        AreaText.text = SimpleLocalise.Instance.GetString(StrID.Area) + " " + level.ToString();
    }

    public void LevelCompleted(int timeRemaining)
    {
        levelOver = true;
        body.isKinematic = true;
        timeLeft = timeRemaining;
        MenusObject.gameObject.BroadcastMessage("PlayerLoaded", SendMessageOptions.DontRequireReceiver);
        Instantiate(LevelUpPrefab, UIFrame);
        UIActive = true;
        if (klaxon.isPlaying) klaxon.Stop();
    }

    //Upgrades your tank!
    public void UpdateCallback(Upg type, float newValue)
    {
        body.mass = Upgs[Upg.CoreMass] + (Upgs[Upg.CorePower] / 100) + (Upgs[Upg.ArmorStrength] * Upgs[Upg.ArmorWeight] / 10);
        switch (type)
        {
            case Upg.ArmorStrength:
            case Upg.ShieldStrength:
            case Upg.AandSPenalty:
                if (Upgs[Upg.ArmorStrength] != 0 && Upgs[Upg.ShieldStrength] != 0)
                {
                    armorLimit = Upgs[Upg.ArmorStrength] * (1 - Upgs[Upg.AandSPenalty]);
                    shieldLimit = Upgs[Upg.ShieldStrength] * (1 - Upgs[Upg.AandSPenalty]);
                }
                else
                {
                    armorLimit = Upgs[Upg.ArmorStrength];
                    shieldLimit = Upgs[Upg.ShieldStrength];
                }
                ScaleHealthGauges();
                HealAll();
                break;
            case Upg.CorePower: engine.ForceApplied = newValue; break;
            case Upg.CoreDrag: body.drag = newValue; break;
            case Upg.TurretTurnRate: turret.SendMessage("SetRate", newValue); break;
            case Upg.SingleRateOfFire:
            case Upg.SpiniRateOfFire:
            case Upg.TripleRateOfFire:
                if (gunObject != null && gunType == UpgradeData.UpgToGunType(type)) gunObject.BroadcastMessage("SetRateOfFire", newValue, SendMessageOptions.DontRequireReceiver);
                break;
            case Upg.SingleDamage:
            case Upg.SpiniDamage:
            case Upg.TripleDamage:
            case Upg.BeamDamage:
                if (gunObject != null && gunType == UpgradeData.UpgToGunType(type)) gunObject.BroadcastMessage("SetDamage", newValue, SendMessageOptions.DontRequireReceiver);
                break;
            case Upg.SingleLifetime:
            case Upg.SpiniLifetime:
            case Upg.TripleLifetime:
                if (gunObject != null && gunType == UpgradeData.UpgToGunType(type)) gunObject.BroadcastMessage("SetLifetime", newValue, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    public void NextLevel()
    {
        ++level;
        Save();
        ContinueButton.SetActive(true);
        if (level > 2)
        {
            level = 2;
            StopGame();
            EndOfDemo.SetActive(true);
            MenusObject.ToMain();
            MenusObject.gameObject.SetActive(true);
            return;
        }
        (ContinueButton.transform.Find("Text").GetComponent<Text>()).text = string.Format(SimpleLocalise.Instance.GetString(StrID.ReturnToArea), level);
        Restart();
    }

    public void LocaleChanged(string newText)
    {
        (ContinueButton.transform.Find("Text").GetComponent<Text>()).text = string.Format(newText, level);
    }

    public UserControl GetControl(int index)
    {
        switch (index)
        {
            case 0: return moveX;
            case 1: return moveY;
            case 2: return turretX;
            case 3: return turretY;
            case 4: return fire;
            case 5: return swapGuns;
            case 6: return pause;
        }
        return null;
    }
}
