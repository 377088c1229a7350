/*
 * Reads key = value lines from a text asset at Awake and passes them to LoggingFacade as log
 * levels. The key * sets the default level, and any other key names a type's full name.
 */
using UnityEngine;

[AddComponentMenu("ValnoLor/Logging Facade/Configurator")]
public class UnityLoggingConfiguration : MonoBehaviour {
	
	public TextAsset configFile;
	
	public void Awake() {
		if(configFile == null) {
			Debug.LogError(string.Format("No Config File assigned - can't set up configuration! Please assign a config file to {0}/UnityLoggingConfiguration in the editor",gameObject.name));
			return;
		}
		
		
		string[] lines = configFile.text.Split('\n');
		int lineNr = 0;
		foreach(string line in lines) {
			string[] keyValue = line.Split('=');
			// Lines without exactly one '=' are skipped, and Trim also removes a trailing carriage
			// return from CRLF files.
			if(keyValue.Length == 2) {
				string k = keyValue[0].Trim();
				string v = keyValue[1].Trim();
				if(k.Equals("*")) {
					LoggingFacade.SetDefaultLogLevel(v);
				} else {
					LoggingFacade.SetLogLevel(k,v);
				}
			}
			++lineNr;
		}
	}
}
