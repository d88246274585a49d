/*
 * Singleton that loads the "Strings/" text resource for its locale, starting with "en", keeping
 * lines of Name=Text whose name is a StrID (later lines win). Changing Locale reloads the strings
 * and sends each registered item its new text. Register and GetString return the current text, and
 * an id with no line in the file makes them throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleLocalise {
	public static SimpleLocalise Instance = new SimpleLocalise();
	private string locale;
	private Dictionary<StrID, string> strings = new Dictionary<StrID, string>();
	private Dictionary<ILocalised, StrID> registered = new Dictionary<ILocalised, StrID>();

	private SimpleLocalise() {
		Locale = "en";
	}

	// setting the locale loads its strings (lines of Name=Text) and updates every registered text
	public string Locale {
		get { return locale; }
		set {
			locale = value;
			strings.Clear();
			TextAsset asset = (TextAsset)Resources.Load("Strings/" + locale);
			foreach (string line in asset.text.Split('\n')) {
				int equals = line.IndexOf('=');
				StrID id;
				if (equals > 0 && Enum.TryParse(line.Substring(0, equals).Trim(), out id)) {
					strings[id] = line.Substring(equals + 1).TrimEnd('\r');
				}
			}
			foreach (KeyValuePair<ILocalised, StrID> item in registered) {
				item.Key.LocaleChanged(strings[item.Value]);
			}
		}
	}

	public string GetString(StrID id) {
		return strings[id];
	}

	public string Register(ILocalised item, StrID id) {
		registered[item] = id;
		return strings[id];
	}

	public void Deregister(ILocalised item) {
		registered.Remove(item);
	}
}
