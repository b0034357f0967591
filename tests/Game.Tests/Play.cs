using System;
using System.IO;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as its start does, on the shipped data (or a test's own data folder) and a
/// fresh save folder; the engine stand-in is reset by every start, so runs don't share objects.
/// </summary>
public static class Play
{
	public static string GetShippedData()
	{
		string dir = AppContext.BaseDirectory;
		while(!File.Exists(Path.Combine(dir, "Resources", "GlobalData.json")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return Path.Combine(dir, "Resources");
	}

	public static GameHost Start(string _data_dir = null)
	{
		string save_dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		return new GameHost(_data_dir ?? GetShippedData(), save_dir);
	}

	/// <summary>
	/// Runs the commands in order and returns the screen after the last.
	/// </summary>
	public static string Run(GameHost _host, params string[] _command_list)
	{
		string screen = null;
		foreach(string command in _command_list)
		{
			screen = _host.Run(command);
		}
		return screen;
	}
}
