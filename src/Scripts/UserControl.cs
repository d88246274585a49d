//
//	"Chimera: Martyr"
//		Game-wide definition of user inputs:
//		a) positive/negative keyboard keys (actually, KeyCodes)
//		b) axes - all of them, even though in a controller keyboard,
//					some of them will not be used
//
using System.IO;
using UnityEngine;

/// <summary>
/// Combines up to UC_ARRAY_SIZE axes, positive keys and negative keys into one value between -1 and
/// 1. Each array fills from slot 0. Only the first numAxes, numPosKeys or numNegKeys slots count,
/// and slots past them may keep stale values.
/// </summary>
public class UserControl {
	const int UC_ARRAY_SIZE = 4;		// Maximum positive and negative keys for every user control
	const int MAX_AXIS = 16;			// Maximum axes for each joystick (checked with Unity3d 4.3)

	/// <summary>
	/// Despite the note below, this is read through updateStick on every GetValue and GetJust...
	/// call. A change therefore takes effect on the next call for all instances. 0 gives button
	/// names with no stick number, but axes still read as "Joy0AxisN".
	/// </summary>
	public static int		StickNumber;	// Static for every UserControl instance
											//	Must be set before creating a UserControl instance

	// User control name and values.
	public string	Name;			// User control name
	/// <summary>
	/// Signed axis number in -MAX_AXIS..MAX_AXIS, where the sign inverts the reading. 0 counts as
	/// positive, since Mathf.Sign(0) is 1.
	/// </summary>
	int[]			axes = new int[UC_ARRAY_SIZE];		// one or more axes we're using (left = negative)
	/// <summary>
	/// Kept in step with axes: always "Axis" plus the absolute number, so 3 and -3 share a name.
	/// </summary>
	string[]		axisNames = new string[UC_ARRAY_SIZE];	// Axis names (for performance individually stored)
	KeyCode[]		positiveKeys = new KeyCode[UC_ARRAY_SIZE];	// one or more keys we're using
	KeyCode[]		negativeKeys = new KeyCode[UC_ARRAY_SIZE];	// one or more keys we're using
	public bool		IgnoreNegative;	// If true, only positive keys/axes are used

	// To adjust key and axis names appropriately based on the stick number (0 = any stick allowed).
	int currentStickNumber = -1;
	/// <summary>
	/// currentStickNumber starts at -1 so the first updateStick builds these names, unless
	/// StickNumber is itself -1.
	/// </summary>
	string	stickName = string.Empty;
	string	buttonPrefix = string.Empty;
	
	// Lengths of number of axes and keys this user control is using.
	int	numAxes;			// Used elements in the axes array
	int	numPosKeys;			// Used elements in the keys array
	int	numNegKeys;			// Used elements in the keys array

	// Publicly available number of axes and keys.
	public int	NumAxes { get { return numAxes; } }
	public int	NumPosKeys { get { return numPosKeys; } }
	/// <summary>
	/// Counts positive keys only, the same as NumPosKeys.
	/// </summary>
	public int	NumKeys { get { return numPosKeys; } }	// Kept for compatibility
	public int	NumNegKeys { get { return numNegKeys; } }


	// Constructors
	//		If a newName is not provided, "unnamed" will be used.
	//		If ignore is not given, it is set to its default value: false.
	public UserControl() {
		Name = "unnamed";
	}

	public UserControl(string newName) {
		Name = newName;
	}

	public UserControl(bool ignore) {
		Name = "unnamed";
		IgnoreNegative = ignore;
	}

	public UserControl(string newName, bool ignore) {
		Name = newName;
		IgnoreNegative = ignore;
	}

	// Copy constructor
	public UserControl(UserControl source) { Copy(source); }

	/// <summary>
	/// Copies only the used slots. Slots past the new counts keep what they held and are ignored.
	/// The stick name cache is not copied; it is rebuilt on first use.
	/// </summary>
	public void Copy(UserControl source) {
		IgnoreNegative = source.IgnoreNegative;
		Name = source.Name;
		numAxes = source.numAxes;
		numPosKeys = source.numPosKeys;
		numNegKeys = source.numNegKeys;
		for (int i = numAxes-1; i >= 0; i--) {
			axes[i] = source.axes[i];
			axisNames[i] = source.axisNames[i];
		}
		for (int i = numPosKeys-1; i >= 0; i--) {
			positiveKeys[i] = source.positiveKeys[i];
		}
		for (int i = numNegKeys-1; i >= 0; i--) {
			negativeKeys[i] = source.negativeKeys[i];
		}
	}

	// Add axis to the list. Negative "axisNumber" constitutes an inverted axis.
	//
	// Returns true if the axis was added, false if the axis is already in the list of
	// 	axes for this control, or if the list of axes is already full. The maximum number
	// 	of axes held in one control is UC_ARRAY_SIZE.
	public bool AddAxis(int axisNumber) {
		// Duplicates are checked on the signed number, so 3 and -3 can both be added. Both read
		// "Axis3" with opposite signs and cancel in GetValue.
		if (numAxes >= UC_ARRAY_SIZE || axisNumber < -MAX_AXIS || axisNumber > MAX_AXIS)
			return false;	// can't add axis
		for (int i = numAxes-1; i >= 0; i--)	// see if already in list
			if (axes[i] == axisNumber)
				return false;
		axes[numAxes] = axisNumber;		// not in list, so add it
		axisNames[numAxes++] = "Axis" + Mathf.Abs(axisNumber);
		return true;
	}

	// Delete axis from the list
	//
	//	Returns true if the axis was removed, or false if the given axis was not in the list.
	public bool DeleteAxis(int axisNumber) {
		int i;
		bool found = false;
		// On a match the loop still increments, so i ends one past the match and the shift starts
		// there. Example: deleting 5 from axes {2,5,7} leaves {2,7} with numAxes 2.
		for (i = 0; !found && i < numAxes; i++)
			found = axes[i] == axisNumber;	// look whether the value was matched
		if (found) {
			while (i < numAxes) {
				axes[i-1] = axes[i];							// Move all axes one 'slot' down
				axisNames[i-1] = axisNames[i++];				// (until the end of slots is reached)
			}
			numAxes--;
		}
		return found;	// Return whether axis was found
	}

	// Delete axis from the list
	//
	//	Given the index into the axes array (usually, results from GetAxes),
	//	axis is removed.
	//
	//	Returns true if the axis was removed, or false if the index was invalid.
	public bool DeleteAxisAt(int index) {
		if (index < 0 || index >= numAxes)
			return false;
		while (index < numAxes-1) {
			axes[index] = axes[index+1];							// Move all axes one 'slot' down
			// The left element is fixed before ++index runs (C# evaluates left to right), so each
			// slot receives its right neighbour.
			axisNames[index] = axisNames[++index];					// (until the end of slots is reached)
		}
		numAxes--;
		return true;
	}

	// Replaces an axis in the list given its index (usually obtained through GetAxes).
	//
	// Returns true if the axis was changed, false if the index or the axis provided
	// 	are invalid or if the requested new axis is the same as the current one.
	public bool ChangeAxisAt(int index, int newAxis) {
		if (index < 0 || index >= numAxes || newAxis < -MAX_AXIS || newAxis > MAX_AXIS)
			return false;	// axis to change or new axis are invalid
		// Other slots are not checked, so the new number may end up listed twice.
		if (axes[index] == newAxis)
			return false;	// no change
		axes[index] = newAxis;
		axisNames[index] = "Axis" + Mathf.Abs(newAxis);
		return true;
	}

	// Add single key to list (assumed to be positive)
	//
	// 	Returns true if the key was added, false otherwise (maximum reached or 
	// 	key already in list).
	public bool AddKey(KeyCode key) { return AddPosKey(key); }

	// Add single positive key to list
	//
	// 	Returns true if the key was added, false otherwise (maximum reached or 
	// 	key already in list).
	public bool AddPosKey(KeyCode key) {
		if (numPosKeys >= UC_ARRAY_SIZE)
			return false;	// can't add key
		for (int i = numPosKeys-1; i >= 0; i--)		// Check whether key already in list
			if (positiveKeys[i] == key)
				return false;
		positiveKeys[numPosKeys++] = key;			// Key was new, so add it
		return true;
	}

	public bool AddNegKey(KeyCode key) {
		if (numNegKeys >= UC_ARRAY_SIZE)
			return false;	// can't add key
		for (int i = numNegKeys-1; i >= 0; i--)		// Check whether key already in list
			if (negativeKeys[i] == key)
				return false;
		negativeKeys[numNegKeys++] = key;			// Key was new, so add it
		return true;
	}

	// Adds a key that is negative and a key that is positive.
	//
	//	Returns true if there was room for the key pair, false otherwise (maximum reached)
	public bool AddKeyAxis(KeyCode posKey, KeyCode negKey) {
		// Room for both keys is checked first so a pair is never half added. Returns true whenever
		// there was room, even if either key was already listed and so not added again.
		if (numPosKeys >= UC_ARRAY_SIZE || numNegKeys >= UC_ARRAY_SIZE)
			return false;	// not enough room
		AddPosKey (posKey);	// positive key first
		AddNegKey (negKey);	// negative key second
		return true;
	}

	// Delete key from the list
	//
	//	Returns true if the key was removed, or false if the given key was not in the list.
	public bool DeleteKey(KeyCode key) {
		// The positive list is tried first, so a key held in both lists loses only its positive
		// entry per call.
		if (DeletePosKey(key))
			return true;
		return DeleteNegKey(key);
	}

	// Delete positive key from the list
	//
	//	Returns true if the key was removed, or false if the given key was not in the list.
	public bool DeletePosKey(KeyCode key) { return DeletePosKeyAt(findPosKey(key)); }

	// Delete key from the list
	//
	//	Given the index into the keys array (usually, results from GetKeys),
	//	key is removed.
	//
	//	Returns true if the key was removed, or false if the index was invalid.
	public bool DeleteKeyAt(int index) { return DeletePosKeyAt(index); }

	// Delete key from the positive key list
	//
	//	Given the index into the keys array (usually, results from GetKeys),
	//	key is removed.
	//
	//	Returns true if the key was removed, or false if the index was invalid.
	public bool DeletePosKeyAt(int index) {
		// Also rejects the -1 that findPosKey gives for a missing key, so DeletePosKey returns
		// false.
		if (index < 0 || index >= numPosKeys)
			return false;
		// positiveKeys[index] is fixed before ++index runs, so each slot receives its right
		// neighbour.
		for (; index < numPosKeys-1;)
			positiveKeys[index] = positiveKeys[++index];
		numPosKeys--;
		return true;
	}

	// Delete key from the negative list
	//
	//	Returns true if the key was removed, or false if the given key was not in the list.
	public bool DeleteNegKey(KeyCode key) { return DeleteNegKeyAt(findNegKey(key)); }

	// Delete key from the negative key list
	//
	//	Given the index into the keys array (usually, results from GetKeys),
	//	key is removed.
	//
	//	Returns true if the key was removed, or false if the index was invalid.
	public bool DeleteNegKeyAt(int index) {
		if (index < 0 || index >= numNegKeys)
			return false;
		for (; index < numNegKeys-1;)
			negativeKeys[index] = negativeKeys[++index];
		numNegKeys--;
		return true;
	}

	// Delete a positive and negative key that are meant to work in unison but can be used separately
	//
	//	Returns true if the key was removed, or false if one of the given keys was not in the list.
	public bool DeleteKeyAxis(KeyCode posKey, KeyCode negKey) {
		int posFoundAt, negFoundAt;
		// Both keys are looked up before either is deleted, so a missing one leaves both lists
		// unchanged.
		if ((posFoundAt = findPosKey(posKey)) < 0)
			return false;
		if ((negFoundAt = findNegKey(negKey)) < 0)
			return false;
		DeletePosKeyAt(posFoundAt);
		DeleteNegKeyAt(negFoundAt);
		return true;
	}

	// Finds index of positive key in array
	//
	//	Returns index, or -1 if not found
	int findPosKey(KeyCode key) {
		for (int i = numPosKeys-1; i >= 0; i--)
			if (positiveKeys[i] == key)
				return i;
		return -1;
	}

	// Finds index of negative key in array
	//
	//	Returns index, or -1 if not found
	int findNegKey(KeyCode key) {
		for (int i = numNegKeys-1; i >= 0; i--)
			if (negativeKeys[i] == key)
				return i;
		return -1;
	}

	// Adjust keys and axis names to reflect current stick number (if any)
	//
	void updateStick() {
		// Names are rebuilt only when StickNumber changes. Example: StickNumber 2 gives "Joy2" and
		// "Joystick2", while 0 gives "Joy0" and "Joystick".
		if (currentStickNumber != StickNumber) {	// If stick number has changed, updated prefixes
			stickName = "Joy" + StickNumber;
			buttonPrefix = "Joystick";
			if (StickNumber != 0)
				buttonPrefix += StickNumber;
			currentStickNumber = StickNumber;
		}
	}

	// Adjust key name to reflect current stick number (if any)
	//
	KeyCode currentKey(KeyCode baseCode) {
		// Rewrites joystick button codes to the current stick by name. With StickNumber 2,
		// JoystickButton3 and Joystick1Button3 both become Joystick2Button3. Relies on updateStick
		// having run first. Enum.Parse throws if the built name is not a KeyCode member.
		string s = baseCode.ToString();
		if (s.StartsWith("Joystick"))
			return (KeyCode)System.Enum.Parse(typeof(KeyCode), buttonPrefix + s.Substring(s.IndexOf("Button")));
		else
			return baseCode;
	}

	// Returns the user control value (i.e., the weighted sum of axes and keys,
	// 	the result of which is bound between -1.0 and 1.0).
	public float GetValue() {
		float retVal = 0;
		updateStick ();
		// With IgnoreNegative, each axis term is clamped to 0..1 before summing, so an axis can
		// only push the value up.
		for (int i = numAxes-1; i >= 0; i--)		// Add all axes first
			if (IgnoreNegative)
				retVal += Mathf.Clamp01(Input.GetAxis(stickName + axisNames[i]) * Mathf.Sign(axes[i]));
			else
				retVal += Input.GetAxis (stickName + axisNames[i]) * Mathf.Sign(axes[i]);
		for (int i = numPosKeys - 1; i >= 0; i--)	// Then add all positive keys
			if (Input.GetKey (currentKey (positiveKeys [i])))
				retVal++;
		if (!IgnoreNegative)							// Then subtract all negative keys
			for (int i = numNegKeys - 1; i >= 0; i--)
				if (Input.GetKey (currentKey (negativeKeys [i])))
					retVal--;
		// Terms are summed before clamping, so opposing inputs cancel. Example: axis -2 reading
		// 0.5 gives -0.5, and one positive key held adds 1 for 0.5. Two keys held would reach 1.5
		// and clamp to 1.
		return Mathf.Clamp (retVal, -1.0f, 1.0f);		// Bind result between -1.0 and 1.0
	}

	// Returns key at requested position
	//
	//	Given the index into the keys array,
	//	KeyCode 0 (None) is returned if the index was out of range.
	public KeyCode GetPosKeyAt(int index) {
		if (index < 0 || index >= numPosKeys)
			return 0;
		return positiveKeys[index];
	}

	// Returns key at requested position
	//
	//	Given the index into the keys array,
	//	KeyCode 0 (None) is returned if the index was out of range.
	public KeyCode GetNegKeyAt(int index) {
		if (index < 0 || index >= numNegKeys)
			return 0;
		return negativeKeys[index];
	}

	// Returns true if this user control has just been pressed (evaluates all caputured keys)
	//
	public bool GetJustPressed() {
		updateStick ();
		// Axes and negative keys never count as a press here.
		for (int i = numPosKeys - 1; i >= 0; i--)		// Check only positive keys
			if (Input.GetKeyDown (currentKey (positiveKeys [i])))
				return true;
		return false;						// No keys have been pressed just now
	}

	// Returns true if this user control has just been released (evaluates all caputured keys)
	//
	public bool GetJustReleased() {
		updateStick ();
		for (int i = numPosKeys - 1; i >= 0; i--)		// Check only positive keys
			if (Input.GetKeyUp (currentKey (positiveKeys [i])))
				return true;
		return false;						// No keys have been released just now
	}

	// Returns true if this user control has just been negatively pressed (evaluates all caputured keys)
	//
	public bool GetNegJustPressed() {
		updateStick ();
		for (int i = numNegKeys - 1; i >= 0; i--)		// Check only negative keys
			if (Input.GetKeyDown (currentKey (negativeKeys [i])))
				return true;
		return false;						// No keys have been pressed just now
	}

	// Returns true if this user control has just been negatively released (evaluates all caputured keys)
	//
	public bool GetNegJustReleased() {
		updateStick ();
		for (int i = numNegKeys - 1; i >= 0; i--)		// Check only negative keys
			if (Input.GetKeyUp (currentKey (negativeKeys [i])))
				return true;
		return false;						// No keys have been released just now
	}

	// Return all the axis strings (e.g. Axis0, Axis3, Axis4)
	//
	//	The strings are not meant to be modified, and are used only for presentation.
	// 	null is returned if there are 0 active axes.
	public string[] GetAxisNames () {
		// Callers get null, not an empty array, when no axes are set. The array is a copy, so
		// changing it leaves the control unchanged.
		if (numAxes == 0)
			return null;								// No active axes, no array to return
		string[] list = new string[numAxes];
		for (int i = numAxes-1; i >= 0; i--)
			list[i] = axisNames[i];
		return list;
	}

	// Return all the axis numbers
	//
	//	Intended for reference in a call to ChangeAxisAt().
	//
	//	null is returned if there are 0 active axes.
	public int[] GetAxes () {
		if (numAxes == 0)
			return null;								// No active axes, no array to return
		int[] list = new int[numAxes];
		for (int i = numAxes-1; i >= 0; i--)
			list[i] = axes[i];
		return list;
	}
	

	// Write to a file stream.
	public void Write (BinaryWriter bw) {
		// Read(BinaryReader) must match this layout: name, flag, three counts as bytes, axes as
		// 16-bit values, then key codes as 32-bit values. Each list is written last slot first and
		// read back last slot first, so order survives.
		bw.Write(Name);
		bw.Write(IgnoreNegative);
		bw.Write((byte)numAxes);
		bw.Write((byte)numPosKeys);
		bw.Write((byte)numNegKeys);
		for (int i = numAxes-1; i >= 0; i--)
			bw.Write((short)axes[i]);
		for (int i = numPosKeys-1; i >= 0; i--)
			bw.Write((int)positiveKeys[i]);
		for (int i = numNegKeys-1; i >= 0; i--)
			bw.Write((int)negativeKeys[i]);
	}

	// Read from a file stream
	public void Read (BinaryReader br) {
		Name = br.ReadString();
		IgnoreNegative = br.ReadBoolean();
		// Counts are not checked against UC_ARRAY_SIZE. A count above it throws
		// IndexOutOfRangeException while filling, after fields are already partly overwritten.
		numAxes = br.ReadByte();
		numPosKeys = br.ReadByte();
		numNegKeys = br.ReadByte();		
		for (int i = numAxes-1; i >= 0; i--) {
			axes[i] = br.ReadInt16();
			// Names are not stored, so they are rebuilt from the numbers.
			axisNames[i] = "Axis" + Mathf.Abs(axes[i]);
		}
		for (int i = numPosKeys-1; i >= 0; i--)
			positiveKeys[i] = (KeyCode)br.ReadInt32();
		for (int i = numNegKeys-1; i >= 0; i--)
			negativeKeys[i] = (KeyCode)br.ReadInt32();
	}

	// Write to a text stream.
	public void Write (StreamWriter sw) {
		// One value per line, with lists last slot first as in the binary form. A bool prints as
		// True or False, which bool.Parse reads back.
		sw.WriteLine(Name);
		sw.WriteLine(IgnoreNegative);
		sw.WriteLine(numAxes);
		sw.WriteLine(numPosKeys);
		sw.WriteLine(numNegKeys);
		for (int i = numAxes-1; i >= 0; i--)
			sw.WriteLine(axes[i]);
		for (int i = numPosKeys-1; i >= 0; i--)
			sw.WriteLine((int)positiveKeys[i]);
		for (int i = numNegKeys-1; i >= 0; i--)
			sw.WriteLine((int)negativeKeys[i]);
	}

	// Read from a text stream
	public void Read (StreamReader sr) {
		// Blank lines and lines starting with # are skipped. A Name that is blank or begins with #
		// after spaces is therefore not read back as the name, and every later field shifts.
		Name = IgnoreJunk (sr);
		IgnoreNegative = bool.Parse(IgnoreJunk(sr));
		// At end of stream IgnoreJunk gives an empty string, and int.Parse or bool.Parse then
		// throws FormatException.
		numAxes = int.Parse(IgnoreJunk(sr));
		numPosKeys = int.Parse(IgnoreJunk(sr));
		numNegKeys = int.Parse(IgnoreJunk(sr));
		for (int i = numAxes-1; i >= 0; i--) {
			axes[i] = int.Parse(IgnoreJunk(sr));
			axisNames[i] = "Axis" + Mathf.Abs(axes[i]);
		}
		for (int i = numPosKeys-1; i >= 0; i--)
			positiveKeys[i] = (KeyCode)int.Parse(IgnoreJunk(sr));
		for (int i = numNegKeys-1; i >= 0; i--)
			negativeKeys[i] = (KeyCode)int.Parse(IgnoreJunk(sr));
	}

	// Helper function for text-based stream read
	string IgnoreJunk (StreamReader sr) {
		// Returns the line untrimmed. int.Parse and bool.Parse accept surrounding spaces, while
		// Name keeps them.
		string retVal = string.Empty;
		bool foundText = false;
		while (!foundText && !sr.EndOfStream) {		// Get input line first;
			retVal = sr.ReadLine();					//	Detect empty or start with hash (#) sign
			if (!string.IsNullOrEmpty(retVal.Trim()))	// Only allow lines with something on it
				foundText = retVal.TrimStart()[0] != '#';	// Allow only if not a comment line (starts with a hash)
		}
		// A text line read as the very last one is still returned, since foundText is checked
		// along with EndOfStream.
		if (sr.EndOfStream && !foundText)
			return string.Empty;
		return retVal;
	}
}
