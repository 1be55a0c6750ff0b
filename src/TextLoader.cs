/*
 * At start, writes the localized string for keyText into the first text component found, checking
 * legacy Text, then TextMeshPro, then TextMeshProUGUI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;

public class TextLoader : MonoBehaviour {
	public string keyText;

	/// <summary>
	/// TextManager.Load must have run before this, since GetText reads its static database.
	/// </summary>
	void Start () {
		if(GetComponent<Text>() != null) {
			GetComponent<Text>().text = TextManager.GetText(keyText);
		}
		else if(GetComponent<TextMeshPro>() != null) {
			GetComponent<TextMeshPro>().text = TextManager.GetText(keyText);
		}
		else if(GetComponent<TextMeshProUGUI>() != null) {
			GetComponent<TextMeshProUGUI>().text = TextManager.GetText(keyText);
		}
	}
}
