/*
 * Seeds persisted settings at startup through Unity's PlayerPrefs store. Awake first resets or
 * removes two single keys. It then writes three batches of team customization strings, and each
 * batch is guarded by its own marker key, so it is written once and later launches leave those
 * stored strings alone. After that it forces a one-time control type value and sets a default
 * tournament location, then calls PlayerPrefs.Save so every write is flushed together. The class
 * keeps no state of its own; all of its effect lives in the PlayerPrefs keys that other scripts
 * read.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Has no fields, so each run depends only on which keys PlayerPrefs already holds; the seeded
/// values are only in place for scripts that read them after this Awake has run.
/// </summary>
public class PlayerPrefsInitializer : MonoBehaviour {

	/// <summary>
	/// Unity calls Awake once when the object is created and before any Start method in the scene,
	/// so scripts that read these keys in Start see the seeded values; the order relative to other
	/// objects' Awake calls is not fixed by this code.
	/// </summary>
	void Awake()
	{

		// The counter is reset only when it already exists. A stored 7 becomes 0 on each launch,
		// while on a first install the key stays absent and readers get whatever default they pass
		// to GetInt.
		if (PlayerPrefs.HasKey ("AdCounter")) {
			PlayerPrefs.SetInt("AdCounter", 0);
		}

		// Because the key is removed on each launch, any later check for it finds it missing until
		// something writes it again during this session.
		if (PlayerPrefs.HasKey ("AskedForRating")) {
			PlayerPrefs.DeleteKey("AskedForRating");
		}

		// Set defaults
		if (!PlayerPrefs.HasKey("TeamCustomizationData_DefaultSet")) {
			// First batch covers indices 0 through 15, with four keys each (-0-M, -1-M, -0-F,
			// -1-F), 64 strings in all. The values are pipe-separated integers, some of them -1,
			// and they are stored as plain text; nothing here parses them, so their layout must
			// match whatever reader splits them on '|'.
			PlayerPrefs.SetString("TeamCustomizationData_0-0-M", "0|2|3|3|-1|0|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_0-1-M", "2|3|1|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_0-0-F", "0|1|0|1|-1|0|2|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_0-1-F", "2|2|0|4|-1|0|0|-1|1");

			// Some indices share a literal, for example 1-0-M repeats 0-0-M. They are still
			// separate keys, so a later change stored under one does not affect the other.
			PlayerPrefs.SetString("TeamCustomizationData_1-0-M", "0|2|3|3|-1|0|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_1-1-M", "1|2|0|4|2|4|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_1-0-F", "0|2|1|3|-1|0|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_1-1-F", "1|2|0|4|-1|0|1|0|-1");

			PlayerPrefs.SetString("TeamCustomizationData_2-0-M", "2|4|5|4|0|4|0|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_2-1-M", "0|3|-1|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_2-0-F", "1|2|2|3|-1|0|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_2-1-F", "2|3|3|4|-1|0|0|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_3-0-M", "1|0|2|4|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_3-1-M", "2|1|0|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_3-0-F", "1|0|1|0|-1|0|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_3-1-F", "0|0|0|4|-1|0|0|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_4-0-M", "1|0|0|4|-1|4|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_4-1-M", "1|1|4|4|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_4-0-F", "1|0|1|4|-1|0|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_4-1-F", "2|0|0|4|-1|0|0|0|0");

			PlayerPrefs.SetString("TeamCustomizationData_5-0-M", "0|1|3|3|-1|3|2|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_5-1-M", "1|1|0|3|0|3|1|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_5-0-F", "0|0|0|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_5-1-F", "0|0|2|3|-1|0|1|0|1");

			PlayerPrefs.SetString("TeamCustomizationData_6-0-M", "1|1|4|4|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_6-1-M", "1|1|2|4|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_6-0-F", "1|0|0|4|-1|0|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_6-1-F", "1|0|1|4|-1|0|0|-1|0");

			PlayerPrefs.SetString("TeamCustomizationData_7-0-M", "1|1|4|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_7-1-M", "2|1|0|4|-1|4|0|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_7-0-F", "1|0|0|4|-1|0|0|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_7-1-F", "1|0|0|3|-1|0|0|-1|0");

			PlayerPrefs.SetString("TeamCustomizationData_8-0-M", "0|2|2|3|0|3|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_8-1-M", "0|1|3|1|-1|1|1|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_8-0-F", "0|1|1|2|-1|0|1|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_8-1-F", "0|2|0|3|-1|0|0|-1|-1");

			PlayerPrefs.SetString("TeamCustomizationData_9-0-M", "0|2|5|2|2|2|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_9-1-M", "0|1|0|4|0|4|1|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_9-0-F", "0|1|0|1|-1|0|2|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_9-1-F", "0|2|1|2|-1|0|1|-1|-1");
			
			PlayerPrefs.SetString("TeamCustomizationData_10-0-M", "0|1|0|1|-1|1|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_10-1-M", "0|2|3|3|0|3|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_10-0-F", "0|0|0|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_10-1-F", "0|1|3|2|-1|0|2|-1|1");
			
			PlayerPrefs.SetString("TeamCustomizationData_11-0-M", "0|1|0|1|-1|1|2|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_11-1-M", "0|0|3|3|0|3|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_11-0-F", "0|0|0|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_11-1-F", "1|2|1|3|-1|0|2|-1|1");
			
			PlayerPrefs.SetString("TeamCustomizationData_12-0-M", "0|2|0|4|0|4|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_12-1-M", "0|2|2|4|-1|4|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_12-0-F", "0|2|1|4|-1|0|0|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_12-1-F", "0|2|2|4|-1|0|0|0|1");
			
			PlayerPrefs.SetString("TeamCustomizationData_13-0-M", "0|1|0|1|2|1|2|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_13-1-M", "1|0|4|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_13-0-F", "0|0|0|0|-1|0|2|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_13-1-F", "1|1|0|1|-1|0|2|-1|1");
			
			PlayerPrefs.SetString("TeamCustomizationData_14-0-M", "0|2|0|4|2|4|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_14-1-M", "1|1|4|4|0|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_14-0-F", "0|1|1|4|-1|0|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_14-1-F", "1|2|0|4|-1|0|0|0|-1");
			
			PlayerPrefs.SetString("TeamCustomizationData_15-0-M", "2|4|5|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_15-1-M", "0|1|2|1|0|1|2|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_15-0-F", "0|0|0|2|-1|0|1|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_15-1-F", "2|3|0|4|-1|0|0|0|1");
		
			// Only the presence of the marker is tested, not its value of 1. It is written after
			// the strings in the same block; once it exists the block is skipped on every launch,
			// so player edits under these keys are not reset. Deleting the marker from storage
			// would make the next launch rewrite all 64 strings.
			PlayerPrefs.SetInt("TeamCustomizationData_DefaultSet", 1);
		}
		
		// Second batch has its own marker, so an install that already holds DefaultSet still gets
		// indices 16 through 28 on its next launch without its stored 0–15 strings being touched.
		// It follows the same four-suffix pattern and writes 52 strings.
		if (!PlayerPrefs.HasKey("TeamCustomizationData_DefaultSet2")) {

			PlayerPrefs.SetString("TeamCustomizationData_16-0-M", "0|0|0|1|-1|1|2|-1|-1");
			PlayerPrefs.SetString("TeamCustomizationData_16-1-M", "1|1|1|3|-1|3|1|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_16-0-F", "1|0|0|1|-1|1|2|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_16-1-F", "0|0|1|1|-1|1|2|-1|-1");

			PlayerPrefs.SetString("TeamCustomizationData_17-0-M", "0|0|2|2|-1|2|2|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_17-1-M", "0|1|3|3|2|3|1|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_17-0-F", "0|1|2|3|-1|3|1|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_17-1-F", "1|0|0|1|-1|1|2|-1|-1");

			PlayerPrefs.SetString("TeamCustomizationData_18-0-M", "1|0|4|1|0|1|2|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_18-1-M", "0|1|3|1|-1|1|2|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_18-0-F", "0|0|0|0|-1|0|2|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_18-1-F", "1|1|0|1|-1|1|2|0|-1");

			PlayerPrefs.SetString("TeamCustomizationData_19-0-M", "2|3|1|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_19-1-M", "0|2|4|3|-1|3|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_19-0-F", "1|2|2|3|-1|3|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_19-1-F", "0|2|0|4|-1|4|0|0|-1");

			PlayerPrefs.SetString("TeamCustomizationData_20-0-M", "2|3|0|4|0|4|0|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_20-1-M", "0|3|3|3|2|3|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_20-0-F", "0|3|1|3|-1|3|0|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_20-1-F", "0|2|0|4|-1|4|0|-1|0");

			PlayerPrefs.SetString("TeamCustomizationData_21-0-M", "1|1|2|3|2|3|1|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_21-1-M", "0|2|4|2|0|2|2|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_21-0-F", "0|1|0|1|-1|1|2|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_21-1-F", "1|0|0|3|-1|3|1|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_22-0-M", "1|1|0|3|-1|3|1|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_22-1-M", "0|0|3|4|0|4|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_22-0-F", "0|2|1|4|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_22-1-F", "1|1|2|3|-1|3|1|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_23-0-M", "2|4|1|4|2|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_23-1-M", "0|3|3|4|-1|4|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_23-0-F", "0|3|0|4|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_23-1-F", "2|4|3|4|-1|4|0|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_24-0-M", "1|0|0|2|-1|2|1|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_24-1-M", "0|1|2|3|2|3|2|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_24-0-F", "0|0|0|2|-1|2|1|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_24-1-F", "1|0|1|2|-1|2|1|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_25-0-M", "1|2|2|3|-1|3|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_25-1-M", "0|1|4|4|-1|4|0|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_25-0-F", "0|2|1|4|-1|4|0|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_25-1-F", "1|3|0|3|-1|3|0|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_26-0-M", "2|3|1|3|-1|3|0|0|-1");
			PlayerPrefs.SetString("TeamCustomizationData_26-1-M", "0|3|3|4|-1|4|0|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_26-0-F", "2|3|2|4|-1|4|0|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_26-1-F", "1|2|1|4|-1|4|0|-1|1");

			PlayerPrefs.SetString("TeamCustomizationData_27-0-M", "1|1|0|4|-1|4|0|-1|1");
			PlayerPrefs.SetString("TeamCustomizationData_27-1-M", "0|0|4|4|-1|4|0|0|0");
			PlayerPrefs.SetString("TeamCustomizationData_27-0-F", "1|0|0|3|-1|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_27-1-F", "1|1|0|4|-1|4|0|0|1");

			PlayerPrefs.SetString("TeamCustomizationData_28-0-M", "1|2|2|4|0|4|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_28-1-M", "0|1|3|4|2|4|0|0|1");
			PlayerPrefs.SetString("TeamCustomizationData_28-0-F", "0|2|0|3|-1|3|0|-1|0");
			PlayerPrefs.SetString("TeamCustomizationData_28-1-F", "1|1|1|4|-1|4|0|-1|1");

			// Same rule as the first marker: while this key exists, the 16–28 strings are never
			// rewritten here.
			PlayerPrefs.SetInt("TeamCustomizationData_DefaultSet2", 1);
		}

		// Third batch adds keys with suffixes -0-FD and -1-MD for indices 0 through 28, two per
		// index and 58 in all. Every literal here equals the literal written above for the same
		// index under -0-F or -1-M; for example, 0-0-FD and 0-0-F both get "0|1|0|1|-1|0|2|0|-1".
		// The text is copied, not the stored value, so a player's earlier edit to 0-0-F does not
		// carry into 0-0-FD.
		if (!PlayerPrefs.HasKey ("TeamCustomizationData_DefaultSet3")) {
			PlayerPrefs.SetString ("TeamCustomizationData_0-0-FD", "0|1|0|1|-1|0|2|0|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_0-1-MD", "2|3|1|4|2|4|0|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_1-0-FD", "0|2|1|3|-1|0|0|-1|1");
			PlayerPrefs.SetString ("TeamCustomizationData_1-1-MD", "1|2|0|4|2|4|0|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_2-0-FD", "1|2|2|3|-1|0|0|0|1");
			PlayerPrefs.SetString ("TeamCustomizationData_2-1-MD", "0|3|-1|4|2|4|0|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_3-0-FD", "1|0|1|0|-1|0|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_3-1-MD", "2|1|0|4|2|4|0|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_4-0-FD", "1|0|1|4|-1|0|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_4-1-MD", "1|1|4|4|-1|4|0|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_5-0-FD", "0|0|0|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_5-1-MD", "1|1|0|3|0|3|1|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_6-0-FD", "1|0|0|4|-1|0|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_6-1-MD", "1|1|2|4|-1|4|0|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_7-0-FD", "1|0|0|4|-1|0|0|0|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_7-1-MD", "2|1|0|4|-1|4|0|-1|-1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_8-0-FD", "0|1|1|2|-1|0|1|-1|1");
			PlayerPrefs.SetString ("TeamCustomizationData_8-1-MD", "0|1|3|1|-1|1|1|-1|-1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_9-0-FD", "0|1|0|1|-1|0|2|-1|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_9-1-MD", "0|1|0|4|0|4|1|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_10-0-FD", "0|0|0|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_10-1-MD", "0|2|3|3|0|3|0|0|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_11-0-FD", "0|0|0|0|-1|0|2|-1|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_11-1-MD", "0|0|3|3|0|3|0|0|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_12-0-FD", "0|2|1|4|-1|0|0|-1|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_12-1-MD", "0|2|2|4|-1|4|0|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_13-0-FD", "0|0|0|0|-1|0|2|0|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_13-1-MD", "1|0|4|0|-1|0|2|-1|-1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_14-0-FD", "0|1|1|4|-1|0|0|-1|1");
			PlayerPrefs.SetString ("TeamCustomizationData_14-1-MD", "1|1|4|4|0|4|0|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_15-0-FD", "0|0|0|2|-1|0|1|-1|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_15-1-MD", "0|1|2|1|0|1|2|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_16-0-FD", "1|0|0|1|-1|1|2|-1|1");
			PlayerPrefs.SetString ("TeamCustomizationData_16-1-MD", "1|1|1|3|-1|3|1|0|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_17-0-FD", "0|1|2|3|-1|3|1|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_17-1-MD", "0|1|3|3|2|3|1|0|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_18-0-FD", "0|0|0|0|-1|0|2|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_18-1-MD", "0|1|3|1|-1|1|2|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_19-0-FD", "1|2|2|3|-1|3|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_19-1-MD", "0|2|4|3|-1|3|0|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_20-0-FD", "0|3|1|3|-1|3|0|0|0");
			PlayerPrefs.SetString ("TeamCustomizationData_20-1-MD", "0|3|3|3|2|3|0|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_21-0-FD", "0|1|0|1|-1|1|2|0|1");
			PlayerPrefs.SetString ("TeamCustomizationData_21-1-MD", "0|2|4|2|0|2|2|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_22-0-FD", "0|2|1|4|-1|4|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_22-1-MD", "0|0|3|4|0|4|0|0|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_23-0-FD", "0|3|0|4|-1|4|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_23-1-MD", "0|3|3|4|-1|4|0|-1|1");
			
			PlayerPrefs.SetString ("TeamCustomizationData_24-0-FD", "0|0|0|2|-1|2|1|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_24-1-MD", "0|1|2|3|2|3|2|-1|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_25-0-FD", "0|2|1|4|-1|4|0|0|-1");
			PlayerPrefs.SetString ("TeamCustomizationData_25-1-MD", "0|1|4|4|-1|4|0|0|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_26-0-FD", "2|3|2|4|-1|4|0|0|0");
			PlayerPrefs.SetString ("TeamCustomizationData_26-1-MD", "0|3|3|4|-1|4|0|0|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_27-0-FD", "1|0|0|3|-1|4|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_27-1-MD", "0|0|4|4|-1|4|0|0|0");
			
			PlayerPrefs.SetString ("TeamCustomizationData_28-0-FD", "0|2|0|3|-1|3|0|-1|0");
			PlayerPrefs.SetString ("TeamCustomizationData_28-1-MD", "0|1|3|4|2|4|0|0|1");
			// Set last in its block like the other markers; because the guard checks only this
			// key, removing it would cause all 58 strings above to be rewritten on the next
			// launch.
			PlayerPrefs.SetInt ("TeamCustomizationData_DefaultSet3", 1);
		}

		// A missing value for either key triggers the write. On a fresh install both are absent,
		// so ControlType becomes 1. An install that already stored ControlType 2 but has no
		// ControlTypeForceUpdate1 also gets 1, but only once, because afterwards both keys exist
		// and the player's later choice is kept.
		if (!PlayerPrefs.HasKey("ControlType") || !PlayerPrefs.HasKey("ControlTypeForceUpdate1")) {
			PlayerPrefs.SetInt("ControlType", 1);
			// Only the existence of this key matters to the condition above; its value of 1 is
			// never read here.
			PlayerPrefs.SetInt("ControlTypeForceUpdate1", 1);
		}
		
		// Only the ID key is checked. If the ID is stored but the name is not, the name is not
		// filled in here, and once the ID exists the name is never reset by this code.
		if (!PlayerPrefs.HasKey("Tournament_LocationID")) {
			PlayerPrefs.SetInt("Tournament_LocationID", 0);
			// The name is stored as text beside ID 0; nothing here checks later that the two still
			// agree.
			PlayerPrefs.SetString("Tournament_LocationName", "scene_Manhatten");
		}
		
		// Save writes every change above to persistent storage in one step; without it the values
		// stay in memory until Unity saves on its own, such as on a normal application quit, and
		// an abrupt exit could lose them.
		PlayerPrefs.Save ();
	}
	
	
}
