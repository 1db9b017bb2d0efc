using UnityEngine;
using System.IO;
using System.Collections.Generic;


/// <summary>
/// On-screen log panel; messages live in a static list, so every ScreenLog instance shows the same
/// log.
/// </summary>
public class ScreenLog : MonoBehaviour{

	public enum ScreenSide
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	/*
	 * I choose GUIStyles to create the different log colors because there is no easy way to change the label
	 * color. The official page shows a CGTexture method to do this, but it need a lot of work and is not a good
	 * choice if this just will work in debug mode.
	 * 
	 * I choosed to not create styles on 'Awake' because I think the Start method an better place to initialize.
	 */

	public ScreenSide position; 
	public int depth;
	public Color errorLogColor = Color.red;
	public Color normalLogColor = Color.white;
	public Color warnLogColor = new Color(1.0f, 0.5f, 0.1f);
	public int width = 300;
	public int height = 250;

	private GUIStyle normalStyle;
	private GUIStyle errorStyle;
	private GUIStyle warnStyle;
	private Vector2 scrollPosition = Vector2.zero;

	private static List<Message> logs = new List<Message>();
	private static StreamWriter logWriter = null;
	private static bool logToFileEnabled = false;
		
	// Message class declaration, to guarantee integrity and dual-storage of message and it type.
	private class Message
	{
		public string text;
		public MessageType type;

		public Message(MessageType type, string text)
		{
			this.text = text;
			this.type = type;
		}
	}
	private enum MessageType
	{
		Normal,
		Error,
		Warn,
	}

	// Logging methods interface
	public static void Log(string message)
	{
		Debug.Log(message);
		Message log = new Message(MessageType.Normal, message); 
		logs.Add(log);
		if(logToFileEnabled) {
			LogToFile(log);
		}
	}

	public static void Error(string message)
	{
		Debug.LogError(message);
		Message log = new Message(MessageType.Error, message); 
		logs.Add(log);
		if(logToFileEnabled) {
			LogToFile(log);
		}
	}

	public static void Warn(string message)
	{
		Debug.LogWarning(message);
		Message log = new Message(MessageType.Warn, message); 
		logs.Add(log);
		if(logToFileEnabled) {
			LogToFile(log);
		}
	}

	public static bool LogToFileEnabled {
		get{
			return logToFileEnabled;
		}
		set{
			// The writer is closed only on a true-to-false change; enabling opens nothing, since
			// the file is opened lazily on the first logged message.
			if(logToFileEnabled && !value) {
				logWriter.Close();
				logWriter = null;
			}
			logToFileEnabled = value;
			// Runs after the flag changes, so when enabling, this path message is the first line
			// written to the file.
			Log ("Logs: " + Path.Combine(Application.persistentDataPath, "ScreenLog.log"));
		}
	}
	
	private static void LogToFile(Message message)
	{
		if(logWriter == null) {
			// Append keeps earlier sessions; each time the writer opens, a timestamped separator
			// marks the new session.
			FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath
			                                                , "ScreenLog.log"), FileMode.Append);
			logWriter = new StreamWriter(stream);
			logWriter.WriteLine(System.DateTime.Now + " ------------------------------");
		}
		logWriter.WriteLine("Frame-" + Time.frameCount + ": " + message.type + ": " + message.text);
		// Flushing every line keeps the file current if the app stops without closing the writer.
		logWriter.Flush();
	}


	void Start()
	{
		normalStyle = new GUIStyle();
		normalStyle.wordWrap = true;
		errorStyle = new GUIStyle();
		errorStyle.wordWrap = true;
		warnStyle = new GUIStyle();
		warnStyle.wordWrap = true;
		/* Unity does not accept height values bigger than the screen, so make sure you
		 * apply the correct height considering the display resolution of the device.
		 */
		if(height > Screen.height) {
			height = Screen.height;
		}
	}

	void OnGUI()
	{
		// Set every frame so inspector changes apply; lower values draw in front of other OnGUI
		// scripts.
		GUI.depth = depth;

		int x = 10;
		int y = 10;
		// check width property
		if (position == ScreenSide.TopRight || position == ScreenSide.BottomRight) {
			// The panel keeps a 10-pixel margin from its corner; e.g. on a 1280-wide screen with
			// width 300, x is 970.
			x = Screen.width - width - 10;
		}
		// check height property
		if (position == ScreenSide.BottomLeft || position == ScreenSide.BottomRight) {
			y = Screen.height - height - 10;
		}
		
		// Color update
		normalStyle.normal.textColor = normalLogColor;
		errorStyle.normal.textColor = errorLogColor;
		warnStyle.normal.textColor = warnLogColor;

		// Log display
		GUILayout.BeginArea(new Rect(x, y, width, height));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		foreach (Message log in logs) {
			switch(log.type) {
			case MessageType.Normal:
				GUILayout.Label(log.text, normalStyle);
				break;
			case MessageType.Warn:
				GUILayout.Label(log.text, warnStyle);
				break;
			case MessageType.Error:
				GUILayout.Label(log.text, errorStyle);
				break;
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}
