/*
 * Keeps the player's progress, settings and control bindings, and moves them to and from one small
 * binary file in the persistent data folder. Save packs these fields and several global settings
 * into a fixed buffer. It then XORs every byte after the first with a 128-byte table at a random
 * offset and swaps the file in through a backup name. Load reverses the masking and reads the
 * fields back in the same order, pushing the global settings back out. The parameterless
 * constructor sets default bindings and then calls Load, so saved bindings replace those defaults.
 */
using System;
using System.IO;
using UnityEngine;

public class PlayerFile : UnityEngine.Object
{
	public byte Version;
	public float Difficulty;
	public UpgradeData Upgs;
	public ushort RespawnCost;		// The price of a new tank
	public GunFlags GunsOwned;		// The guns the player has bought
	public GunType gunType;			// The Gun the player is currently using
	public bool beamGunUnlocked;	// Is the beam gun unlocked?
	public int bank;				// The players pile-of-gold
	public ushort level;			// The highest level the player has reached (unlocks in-game)
	public UserControl MoveX, MoveY, TurretX, TurretY, Fire, SwapGuns, Pause;
	public string StickName;
	private bool loaded;

	private const string BASE_NAME = "/demo.";

	private string baseName = Application.persistentDataPath + BASE_NAME;

	/// <summary>
	/// Shared by Load and Save. 160 four-byte units give 640 bytes, so a longer file is read only
	/// up to this size.
	/// </summary>
	private byte[] buffer = new byte[160 * sizeof(uint)];
	static private byte[] pepper = new byte[128];	// Placeholder: supply the real 128-byte pepper here

	public PlayerFile(PlayerScript player)
	{
		Difficulty = Menu.Difficulty;
		Upgs = new UpgradeData(player.Upgs);
		RespawnCost = (ushort)player.RespawnCost;
		GunsOwned = player.GunsOwned;
		gunType = player.GunType;
		beamGunUnlocked = player.BeamGunUnlocked;
		bank = player.Bank;
		level = (ushort)player.Level;

		StickName = ControlsMenu.StickName;

		MoveX = new UserControl(player.MoveX);
		MoveY = new UserControl(player.MoveY);
		TurretX = new UserControl(player.TurretX);
		TurretY = new UserControl(player.TurretY);
		Fire = new UserControl(player.Fire);
		SwapGuns = new UserControl(player.SwapGuns);
		Pause = new UserControl(player.Pause);

		loaded = true;		// We just created the player.
	}

	public PlayerFile()
	{
		Upgs = new UpgradeData();
		MoveX = new UserControl("MoveX");
		MoveY = new UserControl("MoveY");
		TurretX = new UserControl("TurretX");
		TurretY = new UserControl("TurretY");
		Fire = new UserControl("Fire", true);
		SwapGuns = new UserControl("SwapGuns");
		Pause = new UserControl("Pause", true);
		StickName = string.Empty;

		// Load returns false when no file exists, which leaves the defaults set above in place and
		// makes Loaded false.
		loaded = Load();
	}

	public bool Loaded { get { return loaded; } }

	public bool Load()
	{
		int count;
		UserControl current = new UserControl("temp");
		byte flags, obfus;
		string locale;

		if(File.Exists(baseName + "balls"))
		{
			using(FileStream file = File.Open(baseName + "balls", FileMode.Open, FileAccess.Read))
			{
				count = file.Read(buffer, 0, buffer.Length);
				file.Close();
			}

			// Byte 0 holds the random offset XORed with 90, so the offset is recovered before the
			// remaining bytes are unmasked.
			obfus = (byte)(buffer[0] ^ (192 - 102));

			// XORs each byte except byte 0 with the table entry at (index + offset) wrapped to
			// 0..127. For an offset of 100 and index 30, the entry used is 130 & 127 = 2. XOR is
			// its own inverse, so Save runs this same loop.
			for(int i = count - 1; i >= 1; i--)
				buffer[i] ^= pepper[(i + obfus) & 127];
		}
		else
			return false;

		using(BinaryReader binary = new BinaryReader(new MemoryStream(buffer, false)))
		{
			// Reads byte 0 again only to move the stream past it to the fields.
			obfus = binary.ReadByte();

			// Fields must be read in exactly the order Save writes them, or every later value
			// shifts.
			Version = binary.ReadByte();
			Difficulty = binary.ReadSingle();			// The difficulty of the game

			Upgs.ReadFrom(binary);
			UpgradePanel.Levels.ReadFrom(binary);

			RespawnCost = binary.ReadUInt16();
			GunsOwned = (GunFlags)binary.ReadByte();
			gunType = (GunType)binary.ReadByte();

			flags = binary.ReadByte();
			bank = binary.ReadInt32();
			level = binary.ReadUInt16();

			AudioListener.volume = binary.ReadSingle();
			Menu.MusicVolume = binary.ReadSingle();

			locale = binary.ReadString();
			StickName = binary.ReadString();

			// Control records fill the rest of the data, up to the byte count read from the file.
			// Each record is matched by name, and names not listed below are skipped.
			while(binary.BaseStream.Position < count)
			{
				current.Read(binary);

				switch(current.Name)
				{
					case "MoveX":
						MoveX.Copy(current);
						break;
					case "MoveY":
						MoveY.Copy(current);
						break;
					case "TurretX":
						TurretX.Copy(current);
						break;
					case "TurretY":
						TurretY.Copy(current);
						break;
					case "Fire":
						Fire.Copy(current);
						break;
					case "SwapGuns":
						SwapGuns.Copy(current);
						break;
					case "Pause":
						Pause.Copy(current);
						break;
				}
			}

			binary.Close();
		}

		// Bit 0 is the beam gun, bit 1 full screen and bit 2 auto fire, as packed in Save.
		beamGunUnlocked = (flags & 0x01) != 0;

		Screen.fullScreen = (flags & 0x02) != 0;

		Menu.AutoFire = (flags & 0x04) != 0;

		SimpleLocalise.Instance.Locale = locale;

		ControlsMenu.StickName = StickName;

		return true;
	}

	public bool Save()
	{
		int count;
		// Multiplying by 127.999 keeps the floored offset within 0..127, even when Random.value
		// returns 1.
		byte obfus = (byte)(Mathf.FloorToInt(UnityEngine.Random.value * 127.999f));
		byte flags = (byte)(beamGunUnlocked ? 0x01 : 0x00);

		flags |= (byte)(Screen.fullScreen ? 0x02 : 0x00);
		flags |= (byte)(Menu.AutoFire ? 0x04 : 0x00);

		// A MemoryStream over an existing array cannot grow, so a record longer than 640 bytes
		// throws while writing.
		using(BinaryWriter binary = new BinaryWriter(new MemoryStream(buffer, true)))
		{
			binary.Write((byte)(obfus ^ (192 - 102)));

			binary.Write(Version);
			binary.Write(Difficulty);
			Upgs.WriteTo(binary);
			UpgradePanel.Levels.WriteTo(binary);
			binary.Write(RespawnCost);
			binary.Write((byte)GunsOwned);
			binary.Write((byte)gunType);

			binary.Write(flags);
			binary.Write(bank);
			binary.Write(level);

			binary.Write(AudioListener.volume);
			binary.Write(Menu.MusicVolume);

			binary.Write(SimpleLocalise.Instance.Locale);
			binary.Write(ControlsMenu.StickName);

			MoveX.Write(binary);
			MoveY.Write(binary);
			TurretX.Write(binary);
			TurretY.Write(binary);
			Fire.Write(binary);
			SwapGuns.Write(binary);
			Pause.Write(binary);

			// The stream position equals the number of bytes written, and it bounds both the
			// masking loop and the file write.
			count = (int)binary.BaseStream.Position;
			binary.Close();
		}

		for(int i = count - 1; i >= 1; i--)
			buffer[i] ^= pepper[(i + obfus) & 127];

		if(!Directory.Exists(Application.persistentDataPath))
			Directory.CreateDirectory(Application.persistentDataPath);

		// The current file is renamed to the backup name before the new one is written. The backup
		// is deleted only after the write finishes, so an earlier copy survives a failed write.
		if(File.Exists(baseName + "balls"))
		{
			if(File.Exists(baseName + "bak"))
				File.Delete(baseName + "bak");

			File.Move(baseName + "balls", baseName + "bak");
		}

		using(FileStream file = File.Open(baseName + "balls", FileMode.Create, FileAccess.Write))
		{
			file.Write(buffer, 0, count);
			file.Flush();
			file.Close();
		}

		if(File.Exists(baseName + "bak"))
			File.Delete(baseName + "bak");

		return true;
	}
}
