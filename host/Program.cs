// The start: does the engine's part for the game's scripts. It loads the boot scene, runs
// frames in real time, hands typed input lines to the stand-in and prints what the game logs.
//
// Input lines (screen points in pixels, origin bottom left):
//   click X Y       press and release the left mouse button at X Y
//   move X Y        move the pointer to X Y
//   key NAME        press a key (Escape, Space, Return, Backspace, Z)
//   type TEXT       type text
//   wait SECONDS    let the game run that long before the next line
//   quit            stop
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				lines.Add(line);
			}
			lines.CompleteAdding();
		}) { IsBackground = true };

		Engine.Reset();
		BootScene.Register();
		Engine.LoadScene(BootScene.Name, false);
		reader.Start();

		var clock = Stopwatch.StartNew();
		double nextFrame = 0, resumeAt = 0;
		bool releaseMouse = false;
		while (!Engine.QuitRequested) {
			if (releaseMouse) {
				Input.SetMouseButton(0, false);
				releaseMouse = false;
			} else if (Time.time >= resumeAt) {
				string line;
				if (lines.TryTake(out line)) {
					resumeAt = Handle(line, ref releaseMouse);
				} else if (lines.IsCompleted) {
					break;
				}
			}
			Engine.Frame();
			nextFrame += Engine.FrameTime;
			int sleep = (int)((nextFrame - clock.Elapsed.TotalSeconds) * 1000);
			if (sleep > 0) {
				Thread.Sleep(sleep);
			}
		}
		Engine.Quit();
		return 0;
	}

	// Applies one input line; gives the game time before which the next line waits.
	static double Handle(string line, ref bool releaseMouse) {
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1] : string.Empty;
		string[] xy = rest.Split(' ');
		switch (parts[0].ToLowerInvariant()) {
			case "click":
				Input.SetMousePosition(new Vector3(Number(xy[0]), Number(xy[1]), 0));
				Input.SetMouseButton(0, true);
				releaseMouse = true;
				break;
			case "move":
				Input.SetMousePosition(new Vector3(Number(xy[0]), Number(xy[1]), 0));
				break;
			case "key":
				KeyCode key;
				if (Enum.TryParse(rest, true, out key)) {
					Input.PressKey(key);
				} else {
					Console.WriteLine("unknown key: " + rest);
				}
				break;
			case "type":
				Input.Type(rest);
				break;
			case "wait":
				return Time.time + Number(rest);
			case "quit":
				Application.Quit();
				break;
			case "":
				break;
			default:
				Console.WriteLine("unknown input: " + line);
				break;
		}
		return Time.time;
	}

	static float Number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
