// The example: starts a scene on the engine stand-in and runs its frame loop, with host input read from
// standard input, one line each:
//   wait <seconds> | key <KeyCode> | click <button text> | type <text> | touch <touch button name>
//   screen (prints what the GUI drew in the last frame) | quit
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "deathmatch";
		if (scene != Scenes.Customize && !Scenes.Modes.ContainsKey(scene))
		{
			Console.Error.WriteLine("scenes: customize, " + string.Join(", ", Scenes.Modes.Keys));
			return 2;
		}
		AdServiceStandIn ads = new AdServiceStandIn();
		Scenes.AdServicePath = ads.Start();
		Scenes.Start(scene);
		Host.Step();
		Console.WriteLine("started " + scene + " (" + Application.loadedLevelName + ")");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string argument = space < 0 ? string.Empty : line.Substring(space + 1);
			switch (command)
			{
			case "wait":
				Host.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "key":
				Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
				Host.Step();
				break;
			case "click":
				Host.Click(argument);
				Host.Step();
				break;
			case "type":
				Host.Type(argument);
				Host.Step();
				break;
			case "touch":
				EasyButton.Down(argument);
				Host.Step();
				EasyButton.Up(argument);
				Host.Step();
				break;
			case "screen":
				Console.WriteLine(Host.DrawnText());
				break;
			case "quit":
				ads.Stop();
				return 0;
			case "":
				break;
			default:
				Console.Error.WriteLine("unknown input: " + line);
				break;
			}
		}
		ads.Stop();
		return 0;
	}
}
