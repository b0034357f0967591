using System;
using System.IO;

using UnityEngine;

/// <summary>
/// The start: `Host [--data DIR] [--saves DIR]` (defaults: ./Resources, and a saves folder beside
/// the program). It reads one command a line from standard input and after each prints what the
/// screen shows, then an empty line; Debug.Log goes to standard error. Commands, any case:
///   new | continue | level N  the menu's new game, continue, and level N's save (N from 1)
///   slot N | load N           debug slot N: from the menu, or in a game (DebugSaveSlots.LoadSlot)
///   save N                    in a game, save debug slot N (DebugSaveSlots.SaveSlot)
///   sequence N                in a game, start level N afresh (DebugSaveSlots.LoadSequence, N from 1)
///   dev | tunnel | menu       load the game scene directly (dev mode), the tunnel scene, the menu
///   robot N | option N        click the Nth robot in the list, the Nth shown dialog option (from 1)
///   topic N                   click the Nth topic button (from 1)
///   hint | closehint | pause  click the hint button, the open hint panel, the pause button
///   resume                    click the pause menu's Resume button
///   key K                     press key K (a KeyCode name) for one frame
///   wait S                    let S seconds pass
///   quit                      end
/// Every command but wait lets 0.1 s pass, so the click takes effect. A click on something not
/// shown or not interactable prints "(nothing to click)".
/// </summary>
public static class Program
{
	public static void Main(string[] _args)
	{
		string data_dir = "Resources";
		string save_dir = Path.Combine(AppContext.BaseDirectory, "saves");
		for(int i = 0; i + 1 < _args.Length; i += 2)
		{
			if(_args[i] == "--data")
			{
				data_dir = _args[i + 1];
			}
			else if(_args[i] == "--saves")
			{
				save_dir = _args[i + 1];
			}
		}

		Engine.LogWriter = Console.Error;
		GameHost host = new GameHost(data_dir, save_dir);
		Console.WriteLine(host.GetScreen());
		string line;
		while((line = Console.ReadLine()) != null && !line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
		{
			Console.WriteLine(host.Run(line));
		}
	}
}
