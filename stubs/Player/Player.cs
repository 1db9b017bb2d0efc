// The Player: the host's part of Unity for this project. It holds the scene table (the work of the scene files, which are
// not written), runs the frame loop at a fixed step and takes typed commands on standard input, one a line:
//   tap X Y | drag X1 Y1 X2 Y2 | type TEXT | key NAME | wait SECONDS | screen | quit
// Coordinates are GUI coordinates (origin top-left, y down), as `screen` prints them.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Player {
	static readonly CultureInfo C = CultureInfo.InvariantCulture;

	public static int Main (string[] args) {
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rusher");
		for (int i = 0; i < args.Length - 1; i++) {
			if (args[i] == "--splash-scene") Scenes.SplashScene = args[++i];
			else if (args[i] == "--data") data = args[++i];
		}
		Directory.CreateDirectory(data);
		Engine.PersistentDataPath = Path.GetFullPath(data);
		Engine.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		Scenes.Register();
		Application.LoadLevel(0);
		Engine.Step();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			if (!Run(line.Trim())) break;
		}
		return 0;
	}

	static bool Run (string line) {
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0]) {
		case "tap":
			Touch(F(w[1]), F(w[2]), TouchPhase.Began);
			Touch(F(w[1]), F(w[2]), TouchPhase.Ended);
			Frames(2);
			break;
		case "drag": {
			float x1 = F(w[1]), y1 = F(w[2]), x2 = F(w[3]), y2 = F(w[4]);
			Touch(x1, y1, TouchPhase.Began);
			for (int s = 1; s <= 5; s++) Touch(x1 + (x2 - x1) * s / 5f, y1 + (y2 - y1) * s / 5f, TouchPhase.Moved);
			Touch(x2, y2, TouchPhase.Ended);
			Frames(2);
			break;
		}
		case "type":
			HostInput.Type(line.Length > 5 ? line.Substring(5) : "");
			Frames(2);
			break;
		case "key":
			HostInput.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
			Frames(3);
			break;
		case "wait":
			Engine.Run(F(w[1]));
			break;
		case "screen":
			foreach (GUIRecord r in GUI.Drawn) {
				if (string.IsNullOrEmpty(r.Text) && string.IsNullOrEmpty(r.Texture)) continue;
				Console.WriteLine(string.Format(C, "{0,-9} [{1:0},{2:0} {3:0}x{4:0}] {5}{6}{7}", r.Kind, r.Rect.x, r.Rect.y,
					r.Rect.width, r.Rect.height, r.Text, string.IsNullOrEmpty(r.Texture) ? "" : " <" + r.Texture + ">",
					r.Kind == "Toggle" ? (r.On ? " [on]" : " [off]") : ""));
			}
			Console.WriteLine("--");
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("unknown command: " + w[0]);
			break;
		}
		return true;
	}

	// One touch of finger 0 in the next frame, from GUI coordinates.
	static void Touch (float x, float y, TouchPhase phase) {
		HostInput.Touch(0, x, Screen.height - y, phase);
		Engine.Step();
	}

	static void Frames (int n) {
		for (int i = 0; i < n; i++) Engine.Step();
	}

	static float F (string s) {
		return float.Parse(s, C);
	}
}
