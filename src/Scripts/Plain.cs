using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//	The main map control class
//	- keeps the region of the map nearest the player present as objects
//	- keeps the full map as a 128x128 TPK_Map
public class Plain : MonoBehaviour
{
	#region Constants

	//	map tiles are 4x4 units, planes hold 4x4 tiles
	private const int PLANES_ACROSS  = 3,
					  TILES_ACROSS_PLANE = 4,
					  TILES_ACROSS = PLANES_ACROSS * TILES_ACROSS_PLANE,
					  TILE_SIZE = 4,
					  TILE_SIZE_LOG2 = 2,
					  PLANE_SIZE = TILE_SIZE * TILES_ACROSS_PLANE;

	//	most stuff known by the script - some assigned there
	public Transform	Player;
	public Transform[]	TilePrefabs;
	public Transform[]	TurretPrefabs;
	public Transform[]	PeripipePrefabs;
	public Transform[]	BomberPrefabs;
	public Transform	PlanePrefab;
	public Transform	CorePrefab;
	public Transform	BossCorePrefab;
	public Transform	ChainReactionPrefab;
	public Transform	UICanvas;
	public Text			TimerText;
	public RectTransform PointerPrefab;
	#endregion Constants

	#region Fields
	//	level progression
	private bool bossKlaxon;
	private int timeAllotted;
	public bool BossKlaxon => bossKlaxon;
	public int TimeAllotted => timeAllotted;
	private bool isTimeTrial = true;
	private bool fastBlood;

	//	level maze difficulty
	private int				turretIndex,
							bossMazeSize,
							minBomberIndex, bomberIndex, maxBomberIndex, bomberFrequency;
	private float			bomberHeight = 5;
	private bool			bossSpawned;

	//	sounds
	private AudioSource[]	music;
	private bool			crossfade;

	//	time keeping
	private float			lastUpdateTime, lastBomberTime, timer;
	private int				timerInt;

	//	data kept on chains being resolved
	private int				chainCount;
	private ChainData[]		chainsInfo = new ChainData[64]; 
	private float			chainTime;

	//	parent object for spawners - contains any spawned items
	private GameObject		spawnParent;

	//	map panel locations
	private Transform[]		Planes = new Transform[PLANES_ACROSS * PLANES_ACROSS];

	//	structure maintaining objects on the map
	//	- tileObjects is holding array for all objects
	private Transform[]		tileObjects = new Transform[TILES_ACROSS * TILES_ACROSS];
	//	- tileObjIndex holds the tilemap index of each held object
	private int[]			tileObjIndex = new int[TILES_ACROSS * TILES_ACROSS];
	//	- tileObjUsedList contains the used holding array indices
	private IList<int>		tileObjUsedList = new List<int>(TILES_ACROSS * TILES_ACROSS);
	//	- tileObjFreeStack contains the holding array indices relative to unused tile objects
	private int[]			tileObjFreeStack = new int[TILES_ACROSS * TILES_ACROSS];
	//	- freeCount is used to manage tileObjFreeStack
	private int				freeCount;

	//	players position on the map
	private Vector3			origin;
	private int				originTileX, originTileY;
	private TPK_Map			map;
	private PlayerScript	playerScript;

	//	radar data management - room for the largest ring of mazes, area 3's seven
	PointerData[]			pointerList = new PointerData[7];
	int						pointerCount;
	#endregion Fields
	#region MonoBehaviour
	/// <summary>
	/// music is indexed directly: [0] level music, [1] after the ring is cleared, [2] after the
	/// boss core falls and on StopGame.
	/// </summary>
	private void Awake()
	{
		//	clear pointer data
		for (int k = pointerList.Length - 1; k >= 0; k--)
			pointerList[k] = new PointerData();

		//	cache the music sound sources
		music = GetComponents<AudioSource>();
	}

	private void OnEnable()
	{
		//	create the spawn parent, clearing any children - needed as Awake happens side-by-side in random order
		if (spawnParent != null)
			Destroy(spawnParent);
		//	make an object to contain all spawnee objects, just so there's something to destroy
		Spawner.Parent = (spawnParent = new GameObject("SpawnerParent")).transform;
	}

	// Use this for initialization
	void Start()
	{
		// Planes go at -16, 0 and 16 on each axis, row-major from the southwest: Planes[0] is
		// southwest and Planes[4] is the centre.
		int		k = 0;

		//	instantiate the planes and parent them to this object
		for (int j = -TILES_ACROSS_PLANE * TILE_SIZE; j <= PLANE_SIZE; j += PLANE_SIZE)
			for (int i = -TILES_ACROSS_PLANE * TILE_SIZE; i <= PLANE_SIZE; i += PLANE_SIZE)
				Planes[k++] = Instantiate(PlanePrefab, transform.position + new Vector3(i, 0, j), transform.rotation, transform);

		//	set all script player refs
		Follow.Target = Tracker.Target = DieOutOfRange.Target = Spawner.Target = Player;
		playerScript = Player.GetComponent<PlayerScript>();

		//	init time keeping
		lastUpdateTime = lastBomberTime = Time.time;
		chainCount = 0;

		//	make a map
		map = new TPK_Map();
		// originTile is the map tile at the window's southwest corner, e.g. 64 - 6 = 58 on a 128
		// map. Wrapping uses & (MapSize - 1), so MapSize must be a power of two. The free stack is
		// filled descending, so the first pop gives holder 0.
		originTileX = originTileY = map.MapSize / 2 - PLANES_ACROSS * TILES_ACROSS_PLANE / 2;
		//	init map tile object holders
		for (freeCount = 0; freeCount < TILES_ACROSS * TILES_ACROSS; freeCount++)
			tileObjFreeStack[freeCount] = TILES_ACROSS * TILES_ACROSS - 1 - freeCount;
	}

	// A lot going on here - movement, timers, bomber spawning, chain resolution, radar
	void Update()
	{
		int	playerTileX = 0, playerTileY = 0;
		int	pointersLeft;
		// Offset from the centre plane, Planes[4]. Being more than 8 units (2 tiles) off on an
		// axis shifts the window one plane that way.
		Vector3 playerEdge = Player.position - Planes[PLANES_ACROSS * PLANES_ACROSS / 2].position;
		float	t = Time.time;

		//	if music crossfading is in progress
		if (crossfade)
		{
			//	fade over 3 seconds
			float fade = (t - lastUpdateTime) * 0.3f * Menu.MusicVolume;

			//	in any case, whichever is playing, fade it out...
			if (music[0].isPlaying)
			{
				// fade is per frame at 0.3 of the menu volume per second, so a full fade takes
				// about 3.3 seconds. Below 0.05, the source is stopped.
				music[0].volume -= fade;
				if (music[0].volume < 0.05f)
					music[0].Stop();
			}

			//	the higher source should be fading in
			if (music[2].isPlaying)
			{
				// Once music[2] plays, it fades in and both others fade out; otherwise music[1]
				// fades in over music[0]. crossfade clears when the incoming source reaches the
				// menu volume.
				music[1].volume -= fade;
				if (music[1].volume < 0.05f)
					music[1].Stop();
				
				music[2].volume += fade;
				if (music[2].volume >= Menu.MusicVolume)
				{
					music[1].Stop();
					crossfade = false;
				}
			}
			else
			{
				music[1].volume += fade;
				if (music[1].volume >= Menu.MusicVolume)
				{
					music[0].Stop();
					crossfade = false;
				}
			}
		}

		//	player moves tiles when near the centre of the planes
		if (playerEdge.x < -2.0f * TILE_SIZE || playerEdge.x > 2.0f * TILE_SIZE)
			playerTileX = Mathf.RoundToInt(Mathf.Sign(playerEdge.x));

		if (playerEdge.z < -2.0f * TILE_SIZE || playerEdge.z > 2.0f * TILE_SIZE)
			playerTileY = Mathf.RoundToInt(Mathf.Sign(playerEdge.z));

		//	move tiles if necessary
		if (playerTileX != 0 || playerTileY != 0)
			Recenter(playerTileX, playerTileY);

		//	resolve chains
		if (chainCount > 0 && chainTime <= t)
		{
			// Chains advance one tile every 0.1 seconds.
			Chains();
			chainTime = t + 0.1f;
		}

		// Once the klaxon reads off, it stays off until the boss maze next spawns.
		if (bossKlaxon)
			bossKlaxon = playerScript.KlaxonOn;

		// The origin in units is originTile * 4. Adding the player's offset from the window's
		// southwest edge, 8 units before Planes[0], gives the player's map position in world
		// units, not tiles.
		playerEdge = Player.position - Planes[0].position + new Vector3(TILE_SIZE * 2.0f, 0, TILE_SIZE * 2.0f);
		playerTileX = (originTileX << TILE_SIZE_LOG2) + Mathf.RoundToInt(playerEdge.x);
		// Normal play runs while any maze pointer remains; bombers and the timer run only then.
		playerTileY = (originTileY << TILE_SIZE_LOG2) + Mathf.RoundToInt(playerEdge.z);
		//	if radar pointers exist
		if ((pointersLeft = pointerCount) != 0)
		{
			//	for each pointer (or until all found)
			for (int k = pointerList.Length - 1; k >= 0 && pointersLeft > 0; k--)
			{
				//	if the pointer is in use
				if (pointerList[k].pointer != null)
				{
					//	draw it
					pointersLeft--;
					// The target is the core tile's centre in units: tile * 4 + 2.
					PointPointer(pointerList[k].pointer, (pointerList[k].coreTileX << TILE_SIZE_LOG2) + TILE_SIZE / 2 - playerTileX, (pointerList[k].coreTileY << TILE_SIZE_LOG2) + TILE_SIZE / 2 - playerTileY, t - lastUpdateTime);
				}
			}

			//	spawn bomber if time passed
			if (bomberIndex >= 0 && Spawner.Active && t - lastBomberTime > (10.0f - (bomberFrequency << 1)) / Menu.Difficulty)
			{
				// Bombers need a non-negative bomberIndex and come every (10 - 2 *
				// bomberFrequency) / Difficulty seconds. Level 5 at difficulty 1 gives 8 seconds.
				float angle = Random.value * Mathf.PI * 2.0f;
				float	x = Mathf.Sin(angle);
				// Spawned on a 12-unit ring at integer x and z, moving 3 units per second toward
				// the player's position at spawn. Heights then cycle 5, 5.6, 6.2, since 6.8 passes
				// 6.3.
				float	z = Mathf.Cos(angle);

				//	start in a ring out of sight rotated randomly
				Transform	o = Instantiate(BomberPrefabs[bomberIndex], Player.position + new Vector3(Mathf.RoundToInt(x * 12.0f), bomberHeight, Mathf.RoundToInt(z * 12.0f)), Quaternion.AngleAxis(Mathf.Rad2Deg * (angle - Mathf.PI), Vector3.up), spawnParent.transform);

				//	flying towards the player
				o.GetComponent<Rigidbody>().velocity = new Vector3(x * -3.0f, 0, z * -3.0f);
				//	raise each time until it get higher than the player can reach, then revert low
				if ((bomberHeight += 0.6f) > 15.0f * 0.42f)
					bomberHeight = 5;
				
				//	cycle on the bomber subtype each time
				if (++bomberIndex > maxBomberIndex)
					bomberIndex = minBomberIndex;

				lastBomberTime = t;
			}

			//	if playing timed mode
			if (isTimeTrial && !PlayerScript.UIActive)
			{
				// The timer counts down only while the UI is inactive. timerInt is the ceiling, so
				// 4.3 shows as 5.
				timer -= t - lastUpdateTime;

				//	update the timer each integer second elapsed
				if (timerInt != Mathf.CeilToInt(timer))
				{
					timerInt = Mathf.CeilToInt(timer);
					UpdateTimer();
				}
			}
		}
		//	if the boss maze has been spawned
		else if (bossSpawned)
		{
			// Reached only once no pointers remain after the boss maze spawned, i.e. its core's
			// pointer was removed. This stops and clears spawns and fades in music[2].
			if (Spawner.Active)
			{
				Spawner.Active = false;
				Destroy(spawnParent);
				Spawner.Parent = (spawnParent = new GameObject("SpawnerParent")).transform;
				music[2].volume = 0;
				music[2].Play();
				crossfade = true;
			}

			//	if we just defeated the boss maze
			if (chainCount == 0 && !playerScript.LevelOver)
				playerScript.LevelCompleted(isTimeTrial ? timerInt : 0);
		}
		//	if all level mazes are cleared, the boss maze is due
		else if (!playerScript.LevelOver)
		{
			//	start the boss music fading in
			if (!music[1].isPlaying)
			{
				// With no pointers and no boss maze yet, all ring mazes are cleared.
				music[1].volume = 0;
				music[1].Play();
				crossfade = true;
			}

			//	spawn the maze once all chains are resolved
			if (chainCount == 0)
			{
				// Start from the window's centre tile (originTile + 6) and step bossMazeSize + 4
				// tiles toward the map centre on each axis.
				int	coreX, coreY;

				//	position relative to player tiles, then adjust
				if ((coreX = (originTileX + 6) & (map.MapSize - 1)) > map.MapSize / 2)
					coreX -= bossMazeSize + 4;
				else
					coreX += bossMazeSize + 4;

				// Same for y. If the result lies within bossMazeSize + 4 of the centre on both
				// axes, x is pushed to that distance on the player's side (Mathf.Sign gives 1 at
				// 0). With size 10 on a 128 map, tiles 40 and 90 give 54 and 76, both near 64, so
				// x becomes 50.
				if ((coreY = (originTileY + 6) & (map.MapSize - 1)) > map.MapSize / 2)
					coreY -= bossMazeSize + 4;
				else
					coreY += bossMazeSize + 4;

				//	force maze clear of the map centre if at risk
				if (Mathf.Abs(coreX - map.MapSize / 2) < bossMazeSize + 4 && Mathf.Abs(coreY - map.MapSize / 2) < bossMazeSize + 4)
					coreX = Mathf.FloorToInt(map.MapSize / 2 + (bossMazeSize + 4) * Mathf.Sign((playerTileX >> TILE_SIZE_LOG2) - map.MapSize / 2));

				//	create the core maze - negative coordinates mark it as the boss maze
				MakeMaze(-coreX, -coreY, bossMazeSize, bossMazeSize, playerTileX, playerTileY);
				
				//	put material on the map and continue
				AddTileObjects(0, 0, TILES_ACROSS, TILES_ACROSS, true);
				// The AddTileObjects call above passes checkExisting because the window already
				// holds objects.
				bossSpawned = true;
				// KlaxonOn is sampled now; after this, Update can only turn bossKlaxon off.
				bossKlaxon = playerScript.KlaxonOn;
			}
		}

		// lastUpdateTime is the frame interval for crossfade, pointers and timer, so it is updated
		// last.
		lastUpdateTime = t;
	}
	#endregion MonoBehaviour
	#region Internal
	//	update the time text, handling the timer going negative
	void UpdateTimer()
	{
		//	if we're good, set up the good readout
		if (timerInt >= 0)
		{
			// Shown as m:ss, so 125 gives 2:05. Negative values show the same way in red.
			TimerText.color = Color.green;
			TimerText.text = (timerInt / 60).ToString("D") + ":" + (timerInt % 60).ToString("D2") + "\n";
		}
		//	if we need something that goes negative - show red, then display '--:--' if over 99 minutes 
		else
		{
			TimerText.color = Color.red;
			// -6000 and below (100 minutes or more overdue) show --:--.
			if (timerInt > -100 * 60)
				TimerText.text = (-timerInt / 60).ToString("D") + ":" + (-timerInt % 60).ToString("D2") + "\n";
			else
				TimerText.text = "--:--";
		}
	}

	//	orient the radar object towards a pointer and adjust the pointer image alpha by distance
	void PointPointer(RectTransform p, int toCoreX, int toCoreY, float interval)
	{
		// Offsets are in world units. 256 and 512 match half and all of a 128-tile map (128 * 4 =
		// 512), taking the shorter way round the wrap.
		float angle, deltaDeg;
		Quaternion targetRotation;
		Image image;
		Color c;

		//	pointer shouldn't come from more than 256 units away
		if (Mathf.Abs(toCoreX) > 256)
			toCoreX -= 512 * ((toCoreX >= 0) ? 1 : -1);
		if (Mathf.Abs(toCoreY) > 256)
			toCoreY -= 512 * ((toCoreY >= 0) ? 1 : -1);

		//	also ignore if pointer is very close to current area
		if (toCoreX * toCoreX + toCoreY * toCoreY < 64)
		{
			// Within 8 units (64 squared), the pointer hides.
			p.gameObject.SetActive(false);
			return;
		}

		//	get the angle and the rotation to match it
		angle = Mathf.Atan2(toCoreX, toCoreY);
		targetRotation = Quaternion.Euler(90, 0, -Mathf.Rad2Deg * angle);

		//	calculate the rotation, keeping us pointing toward the pointer
		deltaDeg = Quaternion.Angle(p.rotation, targetRotation) / 360.0f;
		if (interval != 0)
			p.rotation = Quaternion.Lerp(p.rotation, targetRotation, 2.0f / deltaDeg * interval);

		//	make sure we're active
		if (!p.gameObject.activeSelf) p.gameObject.SetActive(true);

		//	adjust transparency of the pointer by distance - the further away the lower it's alpha - to a floor value
		image = p.GetComponent<Image>();
		c = image.color;
		// This works out to distance / 181: 90 units gives alpha about 0.5, and 181 or more hits
		// the 0.95 cap, alpha 0.05.
		deltaDeg = Mathf.Sqrt((toCoreX * toCoreX + toCoreY * toCoreY) / (128.0f * 128.0f * 8.0f)) * 2.0f;
		if (deltaDeg > 0.95f)
			deltaDeg = 0.95f;

		c.a = 1.0f - deltaDeg;
		image.color = c;
	}

	//	clear the map and all pointers
	public void ClearMap()
	{
		map.Clear();
		for (int k = pointerList.Length - 1; k >= 0; k--)
		{
			if (pointerList[k].pointer != null)
			{
				Destroy(pointerList[k].pointer.gameObject);
				pointerList[k].pointer = null;
			}
		}
		pointerCount = 0;
	}

	//	game complete - stop and clean up
	public void StopGame()
	{
		// Chains are dropped unrun, and objects are removed while the origin still matches them.
		chainCount = 0;
		RemoveTileObjects(0, 0, TILES_ACROSS, TILES_ACROSS);
		Destroy(spawnParent);
		Spawner.Active = false;
		Spawner.Parent = (spawnParent = new GameObject("SpawnerParent")).transform;
		ClearMap();
		bossKlaxon = false;

		music[1].Stop();	music[1].volume = 0.0f;
		music[0].Stop();	music[0].volume = 0.0f;
		// music[2] starts at full volume, with no crossfade.
		music[2].volume = Menu.MusicVolume;
		music[2].Play();
	}

	//	start a new level maze with difficulty based on expected level number
	public void NewLevel(int level)
	{
		int xOffset, yOffset;	//	player map position, then map loop coordinates
		int noneCenter,			//	determines how the mazes are counted on the ring
			playerBord;			//	used in calculating rings and tile roles
		int mazeCount, ringSize;//	used in laying out the level maze - size of a ring and how many mazes
		int mazeSize;			//	size of each level maze
		int ringSpacing;		//	ring length needed per maze
		int wallSpacing;		//	spacing of lone wall tiles scattered over the map

		// nearBoss stays 0 here, so its terms add nothing.
		int	nearBoss = 0;
		// Difficulty 1 gives a multiplier of 1.0, and difficulty 2 gives 0.8.
		float unbiasDifficulty = 0.6f + 0.4f / Menu.Difficulty;
		
		music[1].Stop();	music[1].volume = 0.0f;
		music[2].Stop();	music[2].volume = 0.0f;
		music[0].volume = Menu.MusicVolume;
		music[0].Play();

		bossKlaxon = fastBlood = false;

		//	stop auto generation, clear the rest first
		ClearMap();

		//	get the level going
		Spawner.IntervalMultipler = unbiasDifficulty;
			
		#region Level balance calculations
		playerBord = level + 4;

		//	if it's getting high, we work with less mazes on the ring
		noneCenter = playerBord <= 7 ? 1 : 2;

		//	get used turret pattern
		turretIndex = level % 5;
		// turretIndex 0-1 gives a maze size of 6, 2-3 gives 5, and 4 gives 4.
		mazeSize = 6 - (turretIndex >> 1);
		// This is set before turretIndex 0 is remapped to 5 below, so pipes use 0-4 (5 on level 1)
		// and turrets use 1-5. A bare wall (wall & ~wall = 0) uses TilePrefabs[0].
		TilePrefabs[0] = PeripipePrefabs[level == 1 ? 5 : turretIndex];

		//	calculate boss maze size, limited by the map
		if ((bossMazeSize = 10 + nearBoss) > (map.MapSize >> TILE_SIZE_LOG2) - 6)
			bossMazeSize = (map.MapSize >> TILE_SIZE_LOG2) - 6;

		// Boss maze size is 10, capped at MapSize / 4 - 6 (26 on a 128 map).
		bossSpawned = false;

		//	tweak out mimimum and maximum bomber type indices - difficulty tweak also bacome available with each level increment
		bomberIndex = minBomberIndex = Mathf.FloorToInt((level - 2) / 3.0f);
		// floor((level - 2) / 3) gives -1 for levels 0 and 1, meaning no bombers. Min equals max,
		// so the type stays fixed per level.
		maxBomberIndex = bomberIndex;
		bomberFrequency = ((level - 2) % 3) + bomberIndex;

		//	lone walls get denser with each level
		wallSpacing = level != 0 ? 13 - ((level + nearBoss) >> 1) : -1;

		if (nearBoss == 0 && turretIndex == 0)
			turretIndex = 5;

		// Up to level 3, all level + 4 mazes sit on the ring, so level 3 fills all seven pointer
		// slots. Beyond that, (playerBord + 1) / 3: level 4 gives 3.
		mazeCount = noneCenter != 1 ? (playerBord + 1) / 3 : playerBord;

		//	make the ring big enough to hold all the mazes
		ringSpacing = Mathf.CeilToInt(Mathf.Sqrt(mazeSize * mazeSize * 2) / Mathf.PI);
		// ceil(m * sqrt(2) / pi) gives 3 for sizes 6 and 5, and 2 for 4. Level 3: radius 12 + 5 =
		// 17 is raised to 3 * 7 = 21.
		if ((ringSize = TILES_ACROSS - (level >> 2) + mazeSize) < ringSpacing * mazeCount)
			ringSize = ringSpacing * mazeCount;
		#endregion

		//	spawn all the mazes
		{
			//	find the player's map position
			Vector3 playerEdge = Player.position - Planes[0].position + new Vector3(TILE_SIZE * 2.0f, 0, TILE_SIZE * 2.0f);
			xOffset = (originTileX << TILE_SIZE_LOG2) + Mathf.RoundToInt(playerEdge.x);
			yOffset = (originTileY << TILE_SIZE_LOG2) + Mathf.RoundToInt(playerEdge.z);

			//	add the ring of mazes
			MakeRing(ringSize, mazeCount, mazeSize, xOffset, yOffset);

			//	scatter lone wall tiles over the empty map, keeping the centre clear
			if (wallSpacing > 0)
			{
				// Spacing is 13 - level / 2, so level 1 gives 13 and level 10 gives 8; level 0 and
				// levels 26 up skip this. It runs after MakeRing and only fills space, so mazes
				// keep their tiles.
				for (yOffset = wallSpacing >> 1; yOffset < map.MapSize; yOffset += wallSpacing)
				{
					for (xOffset = wallSpacing >> 1; xOffset < map.MapSize; xOffset += wallSpacing)
						if (map.GetTile(xOffset, yOffset) == TileFlags.space)
							map.SetTile(xOffset, yOffset, TileFlags.wall);
				}

				// Clears the 4x4 tiles at offsets -2 to 1 around the map centre.
				for (yOffset = -2; yOffset < 2; yOffset++)
					for (xOffset = -2; xOffset < 2; xOffset++)
						map.SetTile(xOffset + map.MapSize / 2, yOffset + map.MapSize / 2, TileFlags.space);
			}

			//	print the time remaining
			if (isTimeTrial)
				SetTimer(timeAllotted = playerBord * (40 + mazeSize * 6) + bossMazeSize * 10 + nearBoss * 10);
			else
				TimerText.text = string.Empty;

			// The time allotted above is playerBord * (40 + 6 * mazeSize) + 10 * bossMazeSize;
			// level 1 gives 5 * 76 + 100 = 480 seconds.
			Spawner.Active = true;
		}
	}

	//	creat a ring of mazes
	void MakeRing(int radius, int mazeCount, int mazeSize, int playerMapX, int playerMapY)
	{
		//	arrange the mazes around the map centre
		float angleIncrement = Mathf.PI * 2 / mazeCount;
		float angle = Random.value * (angleIncrement - 0.001f);	//	this ensures we never start where we finish aligning, which causes a zero separation

		while (--mazeCount >= 0)
		{
			// Mazes are centred radius tiles from the map centre, with sin on x and cos on y.
			MakeMaze(map.MapSize / 2 + Mathf.RoundToInt(radius * Mathf.Sin(angle)), map.MapSize / 2 + Mathf.RoundToInt(radius * Mathf.Cos(angle)), mazeSize, mazeSize, playerMapX, playerMapY);
			angle += angleIncrement;
		}
	}

	//	create a maze and show it
	void MakeMaze(int coreX, int coreY, int radiusX, int radiusY, int playerMapX, int playerMapY)
	{
		// Negative coordinates mark the boss maze: the pointer stores them positive and turns
		// green, while map.MakeMaze gets them as passed.
		PointerData	pointerData = new PointerData();
		
		//	the new pointer data
		pointerData.pointer = Instantiate(PointerPrefab, UICanvas);
		if (coreX < 0 || coreY < 0)
		{
			pointerData.coreTileX = -coreX;
			pointerData.coreTileY = -coreY;
			pointerData.pointer.GetComponent<Image>().color = Color.green;
		}
		else
		{
			pointerData.coreTileX = coreX;
			pointerData.coreTileY = coreY;
		}

		//	find an empty slot, use it
		for (int j = pointerList.Length - 1; j >= 0; j--)
		{
			if (pointerList[j].pointer == null)
			{
				pointerList[j] = pointerData;
				pointerCount++;
				// Slots are taken from the top down, and j = 0 ends the search. At most seven
				// pointers are tracked.
				j = 0;	//	stop!
			}
		}

		//	make the map then show it
		map.MakeMaze(coreX, coreY, radiusX, radiusY);
		// An interval of 2 gives a lerp step of at least 8, since the gap is at most half a turn,
		// so the pointer snaps straight to its bearing.
		PointPointer(pointerData.pointer, (pointerData.coreTileX << TILE_SIZE_LOG2) + TILE_SIZE / 2 - playerMapX, (pointerData.coreTileY << TILE_SIZE_LOG2) + TILE_SIZE / 2 - playerMapY, 2);
	}

	//	recenter the tiles around the player, based on move direction
	void Recenter(int xMove, int zMove)
	{
		Transform	tmp;
		int			k;

		//	for a move north, south - loop through the x column tile holders
		if (xMove == 0)
		{
			if (zMove == 0)
				return;

			// Remove before originTileY moves and add after, since both take regions relative to
			// originTile. Moving north (zMove 1) drops rows 0-3 and adds rows 8-11; zMove << 2
			// equals TILES_ACROSS_PLANE here.
			RemoveTileObjects(0, TILES_ACROSS_PLANE - (zMove << TILE_SIZE_LOG2), TILES_ACROSS, TILE_SIZE);

			//	move the south or north plane to the north or south, respectively
			for (k = PLANES_ACROSS; k < 2 * PLANES_ACROSS; k++)
			{
				// The middle row takes the row ahead, the row behind jumps three planes (48 units)
				// ahead, and the old middle becomes the row behind. Planes stays row-major from
				// the southwest, which AddTileObjects relies on for Planes[0].
				tmp = Planes[k];
				Planes[k] = Planes[k + PLANES_ACROSS * zMove];
				(Planes[k + PLANES_ACROSS * zMove] = Planes[k - PLANES_ACROSS * zMove]).position += new Vector3(0, 0, PLANES_ACROSS * PLANE_SIZE * zMove);
				Planes[k - PLANES_ACROSS * zMove] = tmp;
			}

			// The origin advances one plane (4 tiles), wrapped to the map.
			originTileY = (originTileY + (zMove << TILE_SIZE_LOG2)) & (map.MapSize - 1);

			AddTileObjects(0, TILES_ACROSS_PLANE + (zMove << TILE_SIZE_LOG2), TILES_ACROSS, TILE_SIZE);
		}
		//	or opposite for zmove
		else if (zMove == 0)
		{
			if (xMove == 0)
				return;

			// Same as the z case, on the x axis, moving a column of planes.
			RemoveTileObjects(TILES_ACROSS_PLANE - (xMove << TILE_SIZE_LOG2), 0, TILE_SIZE, TILES_ACROSS);
			
			//	move the west or east plane to the east or west, respectively
			for (k = 1; k < PLANES_ACROSS * PLANES_ACROSS; k += PLANES_ACROSS)
			{
				tmp = Planes[k];
				Planes[k] = Planes[k + xMove];
				(Planes[k + xMove] = Planes[k - xMove]).position += new Vector3(PLANES_ACROSS * PLANE_SIZE * xMove, 0, 0);
				Planes[k - xMove] = tmp;
			}

			originTileX = (originTileX + (xMove << TILE_SIZE_LOG2)) & (map.MapSize - 1);

			AddTileObjects(TILES_ACROSS_PLANE + (xMove << TILE_SIZE_LOG2), 0, TILE_SIZE, TILES_ACROSS);
		}
		//	or a move diagonally - a bit yucky...
		else
		{
			// Diagonally, drop the trailing column in full, then only the 8 tiles of the trailing
			// row not in it: xMove 1 gives left 4, and xMove -1 gives left 0.
			RemoveTileObjects(TILES_ACROSS_PLANE - (xMove << TILE_SIZE_LOG2), 0, TILE_SIZE, TILES_ACROSS);
			RemoveTileObjects(TILES_ACROSS_PLANE + ((xMove - 1) << 1), TILES_ACROSS_PLANE - (zMove << TILE_SIZE_LOG2), 2 * TILES_ACROSS_PLANE, TILE_SIZE);

			// These swaps shift the whole 3x3 grid one plane diagonally. The two corners off the
			// move's diagonal keep their slots and move one plane on each axis.
			tmp = Planes[PLANES_ACROSS * PLANES_ACROSS / 2];
			Planes[PLANES_ACROSS * PLANES_ACROSS / 2] = Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + xMove + zMove * PLANES_ACROSS];
			(Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + xMove + zMove * PLANES_ACROSS] = Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - xMove - zMove * PLANES_ACROSS]).position += new Vector3(PLANES_ACROSS * PLANE_SIZE * xMove, 0, PLANES_ACROSS * PLANE_SIZE * zMove);
			Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - xMove - zMove * PLANES_ACROSS] = tmp;

			tmp = Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + xMove];
			(Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + xMove] = Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - xMove]).position += new Vector3(PLANES_ACROSS * PLANE_SIZE * xMove, 0, PLANE_SIZE * zMove);
			Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - xMove] = Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + PLANES_ACROSS * zMove];
			(Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + PLANES_ACROSS * zMove] = Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - PLANES_ACROSS * zMove]).position += new Vector3(PLANE_SIZE * xMove, 0, PLANES_ACROSS * PLANE_SIZE * zMove);
			Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - PLANES_ACROSS * zMove] = tmp;

			Planes[PLANES_ACROSS * PLANES_ACROSS / 2 + xMove - PLANES_ACROSS * zMove].position += new Vector3(PLANE_SIZE * xMove, 0, PLANE_SIZE * zMove);
			
			Planes[PLANES_ACROSS * PLANES_ACROSS / 2 - xMove + PLANES_ACROSS * zMove].position += new Vector3(PLANE_SIZE * xMove, 0, PLANE_SIZE * zMove);

			originTileX = (originTileX + (xMove << TILE_SIZE_LOG2)) & (map.MapSize - 1);
			originTileY = (originTileY + (zMove << TILE_SIZE_LOG2)) & (map.MapSize - 1);

			// Mirrors the removal: the full leading column, then 8 tiles of the leading row. xMove
			// 1 gives left 0, and xMove -1 gives left 4.
			AddTileObjects(TILES_ACROSS_PLANE + (xMove << TILE_SIZE_LOG2), 0, TILE_SIZE, TILES_ACROSS);
			AddTileObjects(TILES_ACROSS_PLANE - ((xMove + 1) << 1), TILES_ACROSS_PLANE + (zMove << TILE_SIZE_LOG2), 2 * TILES_ACROSS_PLANE, TILE_SIZE);
		}
	}


	//	add new tile objects to a rectangular region of objects
	void AddTileObjects(int left, int bottom, int width, int height, bool checkExisting = false)
	{
		//	if there are tiles within the region, we create them
		int mapLeft = originTileX + left;
		// These map coordinates are unmasked and may pass MapSize; each tile is wrapped on its
		// own.
		int mapRight = mapLeft + width - 1;
		int mapBottom = originTileY + bottom;
		int mapTop = mapBottom + height - 1;

		Vector3 position = Planes[0].position;
		// next starts at the world centre of tile (left, bottom). Column 0 begins 8 units west of
		// Planes[0], so left 0 gives Planes[0].x - 8 + 2.
		Vector3 next = new Vector3(position.x - (TILES_ACROSS_PLANE / 2 - left) * TILE_SIZE + TILE_SIZE / 2, Planes[0].position.y, position.z - (TILES_ACROSS_PLANE / 2 - bottom) * TILE_SIZE + TILE_SIZE / 2);

		//	for each row bottom to top
		for (position.z = mapBottom; position.z <= mapTop;)
		{
			//	for each column from the left
			for (position.x = mapLeft; position.x <= mapRight;)
			{
				// Holders come from the free stack. 144 holders cover the 144-tile window only
				// while each tile has at most one object, so calls that may overlap existing
				// objects pass checkExisting.
				Quaternion	rotation = Quaternion.identity;
				Transform	type;
				int			unusedIndex, tableIndex;
				bool		create;

				// The table index packs the row above W_TILES_LOG2 bits and the column below, as
				// Chains and RemoveTileObjects decode it with MapSize - 1.
				int xIndex = (int)position.x & (map.MapSize - 1);
				int yIndex = (int)position.z & (map.MapSize - 1);

				//	get the tile
				TileFlags tile = map.GetTile(xIndex, yIndex);

				//	calculate the tile index
				tableIndex = yIndex << TPK_Map.W_TILES_LOG2 | xIndex;

				//	if the tile is not empty, we need to check for an occupied site
				if (create = (tile != TileFlags.space))
					if (checkExisting)
						create = FindTileObject(tableIndex).usedIndex < 0;

				//	If a tile is present, make the tile object and preserve the tilemap information at the object's table index
				if (create)
				{
					//	get the first free tile holder
					unusedIndex = tileObjFreeStack[--freeCount];

					//	various tile situations
					if ((tile & (TileFlags.core | TileFlags.boss)) == (TileFlags.core | TileFlags.boss))
					{
						// A boss core needs both the core and boss bits.
						type = BossCorePrefab;
					}
					else if ((tile & TileFlags.core) == TileFlags.core)
					{
						type = CorePrefab;
						// A core with an up or down exit is turned 90 degrees.
						if ((tile & (TileFlags.up | TileFlags.down)) != 0)
							rotation = Quaternion.Euler(0, 90, 0);
					}
					else if ((tile & (TileFlags.wall)) == 0)
					{
						int	angle = 0;

						switch (tile)
						{
						// Tiles without the wall bit are turrets facing their single exit: up 0,
						// right 90, down 180, left 270. Any other value keeps 0.
						default: break;
						case TileFlags.down:	angle = 180; break;
						case TileFlags.left:	angle = 270; break;
						case TileFlags.right:	angle = 90; break;
						}

						type = TurretPrefabs[turretIndex];
						rotation = Quaternion.Euler(0, angle, 0);
					}
					//	plain tile type
					else
						type = TilePrefabs[(int)(tile & (~TileFlags.wall))];

					//	make the holder and tilemap store location in the object holding array
					tileObjects[unusedIndex] = Instantiate(type, next, rotation, transform);
					tileObjIndex[unusedIndex] = tableIndex;

					//	add the holder to the used list
					tileObjUsedList.Add(unusedIndex);
				}

				//	next tile right
				next.x += TILE_SIZE;

				position.x++;
			}

			//	next tile up
			next.z += TILE_SIZE;
			// width << 2 is width * TILE_SIZE, which brings next back to the region's left column.
			next.x -= width << TILE_SIZE_LOG2;

			position.z++;
		}
	}

	//	remove objects from the scene that are in the given tile rectangle
	void RemoveTileObjects(int left, int bottom, int width, int height)
	{
		// Regions are relative to originTile and may run past the map edge. Stored tiles are
		// unwrapped into the region's frame before testing.
		int	mapLeft = originTileX + left;
		int mapRight = mapLeft + width - 1;
		int mapBottom = originTileY + bottom;
		int mapTop = mapBottom + height - 1;

		//	if no tile objects exist, stop
		if (tileObjUsedList.Count == 0)
			return;

		int usedIndex, arrayIndex;

		//	if we're looking at a vertical strip, we need to slog through the whole array to see if each entry is
		//	in the parameters
		if (width < height)
		{
			//	search the used list - compare index with map location
			for (usedIndex = 0; usedIndex < tileObjUsedList.Count; usedIndex++)
			{
				// x is the column unwrapped into mapLeft to mapLeft + MapSize - 1; the mask also
				// drops the row bits. With MapSize 128 and mapLeft 126, column 1 gives 126 + 3 =
				// 129, inside a 4-wide strip.
				int tableIndex = tileObjIndex[arrayIndex = tileObjUsedList[usedIndex]];
				int tileIndex;

				//	count the tile coordinates from the region's corner, across the map's wrap
				int x = mapLeft + ((tableIndex - mapLeft) & (map.MapSize - 1));

				//	if it's not true in the x range, move on
				if (x < mapLeft || x > mapRight)
					continue;

				tileIndex = mapBottom + (((tableIndex >> TPK_Map.W_TILES_LOG2) - mapBottom) & (map.MapSize - 1));
				// Removing shifts later entries down, so the index steps back to recheck the same
				// slot.
				if (tileIndex >= mapBottom && tileIndex <= mapTop)
					DestroyTileObject(usedIndex--);
			}
		}
		//	for most situations, we eliminate objects if the tile is in the region
		else
		{
			//	the range of objects that could be influenced by the change - easiest to compare the values in the tiletable
			int tableLowLimit = mapBottom << TPK_Map.W_TILES_LOG2;
			// Rows sit above W_TILES_LOG2 bits, so once the row is unwrapped, rows mapBottom to
			// mapTop form one index range.
			int tableHighLimit = (mapTop + 1) << TPK_Map.W_TILES_LOG2;

			//	search the used list - compare index with map location
			for (usedIndex = 0; usedIndex < tileObjUsedList.Count; usedIndex++)
			{
				int tableIndex = tileObjIndex[arrayIndex = tileObjUsedList[usedIndex]];

				//	count the row from the region's bottom row, across the map's wrap
				tableIndex = (mapBottom + (((tableIndex >> TPK_Map.W_TILES_LOG2) - mapBottom) & (map.MapSize - 1))) << TPK_Map.W_TILES_LOG2 | (tableIndex & (map.MapSize - 1));

				//	rows are in the upper bits, so the row range is a range of table indices
				if (tableIndex >= tableLowLimit && tableIndex < tableHighLimit)
				{
					int x = mapLeft + ((tableIndex - mapLeft) & (map.MapSize - 1));

					//	if it's in the x range, delete it
					if (x >= mapLeft && x <= mapRight)
						DestroyTileObject(usedIndex--);
				}
			}
		}
	}
	
	//	find tilemap index in the object holder structure
	TileObjectData FindTileObject(int tileIndex)
	{
		// Linear search over used holders. With no match, usedIndex is -1 and the other fields are
		// not meaningful, so check usedIndex first.
		TileObjectData	objectData = new TileObjectData();

		//	traverse the used list of the holding array
		for (objectData.usedIndex = 0; objectData.usedIndex < tileObjUsedList.Count; objectData.usedIndex++)
		{
			//	get the index in the array of tiles
			objectData.tileIndex = tileObjIndex[objectData.arrayIndex = tileObjUsedList[objectData.usedIndex]];

			//	if matching location, done
			if (objectData.tileIndex == tileIndex)
				return objectData;
		}

		//	not found
		objectData.usedIndex = -1;
		return objectData;
	}


	public void TileKilled(Vector3 worldPos)
	{
		TileFlags tile;
		Vector3	hit;

		//	work out the tile the shot hit, handling negative axes
		hit = worldPos - Planes[0].position + new Vector3(TILE_SIZE * 2.0f, 0, TILE_SIZE * 2.0f);
		// hit is measured from the window's southwest edge. FloorToInt and an arithmetic shift
		// floor negatives too (-1 >> 2 = -1) before the wrap.
		int	tileX = ((Mathf.FloorToInt(hit.x) >> TILE_SIZE_LOG2) + originTileX) & (map.MapSize - 1);
		int	tileY = ((Mathf.FloorToInt(hit.z) >> TILE_SIZE_LOG2) + originTileY) & (map.MapSize - 1);

		//	calculate the tilemap index and get the tile - check the the tile is a tile we need to do anything with
		tile = map.GetTile(tileX, tileY);

		// tile is read before SetTile clears it. A tile without an object gives usedIndex -1,
		// which DestroyTileObject ignores.
		DestroyTileObject(FindTileObject(tileY << TPK_Map.W_TILES_LOG2 | tileX));
		map.SetTile(tileX, tileY, TileFlags.space);

		// Cores are checked before walls. Walls score 10 here, and direction tiles 10 in
		// StartChain.
		if ((tile & TileFlags.core) == TileFlags.core)
			StartMultiChains(tileX, tileY, tile);
		else if ((tile & TileFlags.wall) == TileFlags.wall)
			playerScript.Score += 10;
		else
			StartChain(tileX, tileY, tile);
	}


	//	start a chain reaction from one tile as it's the initial shot
	void StartChain(int tileX, int tileY, TileFlags tile)
	{
		// For a single-direction tile, the chain starts on the neighbour that way, and match is
		// that axis's straight pipe plus wall.
		ChainData	currData = new ChainData();

		//	indicate initial direction
		currData.direction = tile;
		playerScript.Score += 10;

		switch (currData.direction)
		{
			//	resolve the initial direction and the match criterion against a direction
		case TileFlags.up:
			tileY = (tileY + 1) & (map.MapSize - 1);
			currData.match = TileFlags.up | TileFlags.down | TileFlags.wall;
			break;
		case TileFlags.down:
			tileY = (tileY - 1) & (map.MapSize - 1);
			currData.match = TileFlags.up | TileFlags.down | TileFlags.wall;
			break;
		case TileFlags.right:
			tileX = (tileX + 1) & (map.MapSize - 1);
			currData.match = TileFlags.right | TileFlags.left | TileFlags.wall;
			break;
		case TileFlags.left:
			tileX = (tileX - 1) & (map.MapSize - 1);
			currData.match = TileFlags.right | TileFlags.left | TileFlags.wall;
			break;
		}
		//	tilemap location of the next processing item
		currData.next = tileY << TPK_Map.W_TILES_LOG2 | tileX;

		chainsInfo[chainCount++] = currData;
		chainTime = Time.time + 0.1f;
	}

	//	start a chain reaction from a core tile
	void StartMultiChains(int tileX, int tileY, TileFlags directions)
	{
		// ChainData is a struct, since field assignment to an unassigned local only compiles for
		// one. Each store below copies it, so currData can be reused.
		ChainData currData;

		if ((directions & TileFlags.core) == TileFlags.core)
		{
			//	cores worth 50 - boss cores worth double, and clear their corner walls
			int score = 50;
			if ((directions & TileFlags.boss) == TileFlags.boss)
			{
				// Boss cores score 100 and clear any bare wall on their four diagonal neighbours,
				// 10 points each.
				score <<= 1;
				for (int dy = -1; dy < 2; dy += 2)
				{
					for (int dx = -1; dx < 2; dx += 2)
					{
						if (map.GetTile(tileX + dx, tileY + dy) == TileFlags.wall)
						{
							playerScript.Score += 10;
							map.SetTile(tileX + dx, tileY + dy, TileFlags.space);
							DestroyTileObject(FindTileObject((tileY + dy) << TPK_Map.W_TILES_LOG2 | tileX + dx));
						}
					}
				}
			}

			playerScript.Score += score;

			//	find any pointer referring to this core and remove it
			for (int k = pointerList.Length - 1; k >= 0; k--)
			{
				// Matches by the core coordinates MakeMaze stored, with boss coordinates already
				// made positive. k = 0 ends the search.
				if (pointerList[k].pointer != null && pointerList[k].coreTileX == tileX && pointerList[k].coreTileY == tileY)
				{
					Destroy(pointerList[k].pointer.gameObject);
					pointerList[k].pointer = null;
					pointerCount--;
					k = 0;	//	end
				}
			}
		}

		//	keep only the exit directions
		directions &= TileFlags.allDirs;

		//	start a chain for each exit direction of the core
		currData.match = TileFlags.up | TileFlags.down | TileFlags.wall;
		if ((directions & TileFlags.up) == TileFlags.up)
		{
			// The core bit in direction lets these chains enter turrets and split at junctions.
			currData.direction = TileFlags.up | TileFlags.core;
			currData.next = ((tileY + 1) & (map.MapSize - 1)) << TPK_Map.W_TILES_LOG2 | tileX;

			chainsInfo[chainCount++] = currData;
		}

		if ((directions & TileFlags.down) == TileFlags.down)
		{
			currData.direction = TileFlags.down | TileFlags.core;
			currData.next = (((tileY - 1) & (map.MapSize - 1)) << TPK_Map.W_TILES_LOG2) | tileX;

			chainsInfo[chainCount++] = currData;
		}

		currData.match = TileFlags.right | TileFlags.left | TileFlags.wall;
		if ((directions & TileFlags.right) == TileFlags.right)
		{
			currData.direction = TileFlags.right | TileFlags.core;
			currData.next = (tileY << TPK_Map.W_TILES_LOG2) | ((tileX + 1) & (map.MapSize - 1));

			chainsInfo[chainCount++] = currData;
		}

		if ((directions & TileFlags.left) == TileFlags.left)
		{
			currData.direction = TileFlags.left | TileFlags.core;
			currData.next = (tileY << TPK_Map.W_TILES_LOG2) | (((tileX - 1) & (map.MapSize - 1)));

			chainsInfo[chainCount++] = currData;
		}

		chainTime = Time.time + 0.1f;
	}

	//	resolve reaction chains
	void Chains()
	{
		// Each pass advances every live chain one tile. Survivors are packed down in place at i -
		// completed, and chains born this pass are written past chainCount, so they first move on
		// the next pass.
		ChainData	currData;
		TileFlags	tile;
		int			completed = 0; 
		int			finalCount = 0;

		// chainCount stays fixed during this loop. chainCount plus finalCount must stay within the
		// 64 slots of chainsInfo.
		for (int i = 0; i < chainCount; i++)
		{
			currData = chainsInfo[i];

			//	check tile position
			int xIndex = currData.next & (map.MapSize - 1);
			int yIndex = currData.next >> TPK_Map.W_TILES_LOG2;

			//	find any holder of the tile
			tile = map.GetTile(xIndex, yIndex);
			// A chain stops on empty space. A chain without the core mark also stops at any tile
			// lacking the wall bit, while core-marked chains go on into such tiles.
			int	ways = 0;

			//	if nothing in the tile, chain will end - or it is a tile we iterated over before if previous is direction core (which won't pass wall direction test)
			if (tile == TileFlags.space || ((tile & TileFlags.wall) == 0 && (currData.direction & TileFlags.core) == 0))
			{
				completed++;
			}
			else
			{
				TileObjectData	objectData = FindTileObject(currData.next);

				//	found a tile we match
				if (tile == currData.match)
				{
					//	its gone
					BlastTile(xIndex, yIndex, objectData);
					// A tile exactly equal to match, e.g. up|down|wall for a vertical chain, is a
					// straight run: it is blasted and the chain keeps its direction.
					ways = 2;
				}
				else
				{
					TileFlags	pivot = TileFlags.allDirs;
					// Counting the low four bits assumes the four direction flags are those bits.
					byte		dirBits = (byte)tile;

					//	ways counts the number of direction flags
					for (int k = 0; k < 4; k++)
					{
						ways += dirBits & 1;
						dirBits >>= 1;
					}
					
					//	if we've hit a dead-end (only one direction)
					if (ways == 1)
					{
						// A dead end scores 9 here plus 1 from BlastTile below, since ways 1 also
						// takes the ways <= 2 branch. The chain is then dropped.
						playerScript.Score += 9;
						completed++;
					}
					//	set up what we'll edge onto
					else if ((currData.direction & (TileFlags.up | TileFlags.down)) != 0)
					{
						// pivot is the side the chain entered from: moving up gives down, with any
						// core mark carried along. match switches to the crossing axis.
						pivot = currData.direction ^ (TileFlags.up | TileFlags.down);
						currData.match = TileFlags.right | TileFlags.left | TileFlags.wall;
					}
					else
					{
						// Same for horizontal travel. Below, direction becomes the tile's exits on
						// the crossing axis plus the core mark. A corner has one such exit, so the
						// chain turns there after its blast.
						pivot = currData.direction ^ (TileFlags.left | TileFlags.right);
						currData.match = TileFlags.up | TileFlags.down | TileFlags.wall;
					}

					//	set current tile's new directions: flag as edge recipient, retain all sane current directions in tile
					currData.direction = (tile & (currData.match ^ TileFlags.wall)) | (pivot & TileFlags.core);

					//	if one direction remains, blast and continue
					if (ways <= 2)
						BlastTile(xIndex, yIndex, objectData);
					//	else, if not edge node
					else if ((currData.direction & TileFlags.core) == 0)
					{
						//	actual edge situation - not using flow corner
						//	update the tile
						tile ^= pivot;
						// A plain chain meeting a junction only strips the exit facing it (tile ^=
						// pivot) and swaps in the TilePrefabs object for the remaining exits. The
						// chain ends there.
						map.SetTile(xIndex, yIndex, tile);

						//	update the real object if it's not dead
						if (objectData.usedIndex >= 0)
						{
							Transform t = tileObjects[objectData.arrayIndex];
							tileObjects[objectData.arrayIndex] = Instantiate(TilePrefabs[(int)(tile & TileFlags.allDirs)], t.position, t.rotation, transform);
							Destroy(t.gameObject);
						}

						//	next execution is one less (edging off no longer counts)
						completed++;
					}
					//	on the corners, we continue flow but hit the edge too
					else
					{
						//	mark done
						currData.direction ^= TileFlags.core;

						//	if we're on a double border, where both directions are valid, create the edge
						if (currData.direction == (TileFlags.up | TileFlags.down) || currData.direction == (TileFlags.right | TileFlags.left))
						{
							//	capture onward flow directions
							TileFlags	flowDir = currData.direction & (TileFlags.up | TileFlags.right);

							//	reroute previous flow as edge...
							currData.direction = (currData.direction & (TileFlags.down | TileFlags.left)) | TileFlags.core;

							//	...by using the currently facing back direction
							if ((currData.direction & TileFlags.down) == TileFlags.down)
								currData.next = ((yIndex - 1) & (map.MapSize - 1)) << TPK_Map.W_TILES_LOG2 | xIndex;
							else
								currData.next = yIndex << TPK_Map.W_TILES_LOG2 | ((xIndex - 1) & (map.MapSize - 1));

							// A core-marked chain with both crossing exits splits: this copy goes
							// down or left, still core-marked, and the current chain carries on up
							// or right.
							chainsInfo[chainCount + finalCount++] = currData;

							//	account for the hit-to-edge-adding
							ways--;

							//	restore the forward flow directions
							currData.direction = flowDir;
						}
					
						//	we know by being here that it's a 3-way junction
						if (ways == 3)
						{
							//	use our new pivot which contains the direction to be found to descend into edge
							ChainData edgedata = new ChainData();
							// With a forward exit left, one more core-marked chain goes straight
							// on. Travelling up, pivot down|core gives (up|down) ^ (down|core) =
							// up|core.
							edgedata.match = currData.match ^ TileFlags.allDirs;
							edgedata.direction = (edgedata.match & TileFlags.allDirs) ^ pivot;

							TileFlags	current = edgedata.direction & TileFlags.allDirs;
							if (current == TileFlags.up)
								edgedata.next = ((yIndex + 1) & (map.MapSize - 1)) << TPK_Map.W_TILES_LOG2 | xIndex;
							else if (current == TileFlags.down)
								edgedata.next = ((yIndex - 1) & (map.MapSize - 1)) << TPK_Map.W_TILES_LOG2 | xIndex;
							else if (current == TileFlags.right)
								edgedata.next = yIndex << TPK_Map.W_TILES_LOG2 | ((xIndex + 1) & (map.MapSize - 1));
							else if (current == TileFlags.left)
								edgedata.next = yIndex << TPK_Map.W_TILES_LOG2 | ((xIndex - 1) & (map.MapSize - 1));

							// So a core chain entering a four-way junction from below leaves as
							// three chains: left, up and right.
							chainsInfo[chainCount + finalCount++] = edgedata;

							//	need to destroy two ways now - not a new transition to edge, but still a hit
							ways--;
						}

						BlastTile(xIndex, yIndex, objectData);

						// Restores the core mark taken off above, so the continuing chain stays
						// core-marked.
						currData.direction |= TileFlags.core;
					}
				}
			}

			//	is a tile which claims 2 next exits whent complete
			if (ways == 2)
			{
				//	move next to next
				switch (currData.direction & TileFlags.allDirs)
				{
				case TileFlags.up:		yIndex = (yIndex + 1) & (map.MapSize - 1); break;
				case TileFlags.down:	yIndex = (yIndex - 1) & (map.MapSize - 1); break;
				case TileFlags.right:	xIndex = (xIndex + 1) & (map.MapSize - 1); break;
				case TileFlags.left:	xIndex = (xIndex - 1) & (map.MapSize - 1); break;
				}

				currData.next = yIndex << TPK_Map.W_TILES_LOG2 | xIndex;

				// i - completed never exceeds i, so packing in place never overwrites a chain not
				// yet visited.
				chainsInfo[i - completed] = currData;
			}
		}

		//	if it seems we completed nothing, next execution must include the new tiles
		if (completed == 0)
		{
			// With nothing completed, the new chains already sit right after the survivors.
			chainCount += finalCount;
			return;
		}

		//	otherwise, move final tiles to start of the array
		for (int i = 0; i < finalCount; i++)
			chainsInfo[chainCount - completed + i] = chainsInfo[chainCount + i];

		//	unwind next iteration
		chainCount = chainCount - completed + finalCount;
	}

	/// <summary>
	/// The unparented effect appears only when the tile has an object. The score and map clear
	/// always happen, so chains also clear tiles outside the window.
	/// </summary>
	void BlastTile(int x, int y, TileObjectData objectInfo)
	{
		//	get the matching game object, destroy and remove the holder
		if (objectInfo.usedIndex >= 0)
		{
			Transform t = tileObjects[objectInfo.arrayIndex];

			Instantiate(ChainReactionPrefab, t.position, t.rotation);
			DestroyTileObject(objectInfo);
		}

		playerScript.Score++;

		//	set the map to space
		map.SetTile(x, y, TileFlags.space);
	}

	/// <summary>
	/// A negative usedIndex is ignored, so FindTileObject results pass straight in. The freed
	/// holder returns to the free stack.
	/// </summary>
	void DestroyTileObject(TileObjectData objectInfo)
	{
		if (objectInfo.usedIndex >= 0)
		{
			//	get the matching game object, destroy and remove the holder
			Destroy(tileObjects[objectInfo.arrayIndex].gameObject);
			tileObjUsedList.RemoveAt(objectInfo.usedIndex);

			//	clear the location of the tile
			tileObjFreeStack[freeCount++] = objectInfo.arrayIndex;
		}
	}

	//	destroy tile object with known used index in list
	void DestroyTileObject(int usedIndex)
	{
		// The caller must step its loop index back, since RemoveAt shifts later entries down.
		int	objectIndex = tileObjUsedList[usedIndex];

		//	get the matching game object, destroy and remove the holder
		Destroy(tileObjects[objectIndex].gameObject);
		tileObjUsedList.RemoveAt(usedIndex);

		//	clear the location of the tile
		tileObjFreeStack[freeCount++] = objectIndex;
	}


	//	return everything to the first map
	public void Reset()
	{
		// Runs all remaining chains to the end at once, then rebuilds the window at the centre
		// origin Start uses. Every object is destroyed first, so AddTileObjects needs no
		// checkExisting.
		int k = 0;

		//	flow any remaining chains through
		while (chainCount > 0)
			Chains();

		//	clear any remaining holders in the tile object arrays
		for (int i = 0; i < tileObjUsedList.Count; i++)
			DestroyTileObject(i--);

		//	put the tile map back to the centre
		originTileX = originTileY = map.MapSize / 2 - TILES_ACROSS / 2;

		//	centre the planes
		for(int j = -TILES_ACROSS_PLANE * TILE_SIZE; j <= PLANE_SIZE; j += PLANE_SIZE)
			for(int i = -TILES_ACROSS_PLANE * TILE_SIZE; i <= PLANE_SIZE; i += PLANE_SIZE)
				Planes[k++].position = new Vector3(i, 0, j);

		//	add the map information back to the holder arrays
		AddTileObjects(0, 0, TILES_ACROSS, TILES_ACROSS);

		//	default to no crossfade handling
		crossfade = false;
	}

	//	set the time
	public void SetTimer(float seconds)
	{
		isTimeTrial = true;
		timer = seconds;
		// Rounded up, so 480.0 shows as 8:00.
		timerInt = Mathf.CeilToInt(seconds);
		UpdateTimer();
	}

	/// <summary>
	/// Sets every source, fading or silent, straight to the menu volume.
	/// </summary>
	public void MusicVolChanged()
	{
		foreach (AudioSource v in music)
			v.volume = Menu.MusicVolume;
	}	
	#endregion Internal
}
