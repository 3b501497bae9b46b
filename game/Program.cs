using System;

/// <summary>
/// The start: builds the one scene, opens on the main menu and reads one command a line until
/// `quit`, the game quits, or the input ends. The save folder is "save" unless --save DIR or the
/// GAME_SAVE_DIR variable says otherwise.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save";
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--save")
				save = args[i + 1];
		}
		Host.Start(save);
		Console.WriteLine("Type look to see the screen. " + Host.Commands);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Host.Execute(line))
				break;
		}
		return 0;
	}
}
