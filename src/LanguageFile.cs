/*
 * Serializable pair of a translation text asset and its language key, which defaults to "en".
 */
using UnityEngine;

[System.Serializable]
public class LanguageFile {
	public TextAsset translationFile;
	public string languageKey = "en";
}
