/*
 * Keeps localized text in static state: Load maps the device language to a language name and
 * parses a JSON resource, and GetText then reads entries by id and language.
 */
using UnityEngine;
using SimpleJSON;


public class TextManager : MonoBehaviour {

	static string language;
	static JSONNode textDatabase;

	public static void Load() {
		// obtendo o idioma primario do celular
		switch(Application.systemLanguage) {
		case SystemLanguage.French:
			language = "French";
			break;
		case SystemLanguage.English:
			language = "English";
			break;
		case SystemLanguage.German:
			language = "German";
			break;
		case SystemLanguage.Spanish:
			language = "Spanish";
			break;
		case SystemLanguage.ChineseSimplified:
			language = "ChineseSimplified";
			break;
		case SystemLanguage.ChineseTraditional:
			language = "ChineseTraditional";
			break;
		// Any system language not listed falls back to English.
		default:
			language = "English";
			break;
		}

		// Expects a TextAsset named TextsDatabase inside a Resources folder.
		TextAsset jsonText = Resources.Load("TextsDatabase", typeof(TextAsset)) as TextAsset;
		textDatabase = SimpleJSON.JSON.Parse(jsonText.text);
	}

	public static string GetText(string id) {
		// Entries are nested id then language, e.g. id "x" on a French device reads
		// textDatabase["x"]["French"].
		return textDatabase[id][language];
	}
}
