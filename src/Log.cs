/*
 * Copies every Unity log message into a text shown through OnGUI, with a button that empties it;
 * the handler is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class Log : MonoBehaviour {
	string UI;
	void OnGUI() {
		GUI.color = Color.blue;
		GUILayout.Label("\n\n" + UI);
		if (GUI.Button(new Rect(10, 10, 100, 30), "CLear Log"))
			UI = string.Empty;
	}

	void Awake() {
		Application.logMessageReceived += Application_logMessageReceived;
	}

	void OnDestroy() {
		Application.logMessageReceived -= Application_logMessageReceived;
	}

	void Application_logMessageReceived(string condition, string stackTrace, LogType type) {
		// Each entry records the message, its stack trace and its log type, and the text grows
		// until it is cleared.
		UI += "\n\t" + string.Format("{0}, {1}, {2}", condition, stackTrace, type);
	}
}
