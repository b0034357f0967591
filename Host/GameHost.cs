/*
 * Runs the game without a window, turning text commands into the clicks, keys and waiting a player
 * would do. The constructor resets the engine, points resources and saves at the given folders,
 * loads the menu and lets 0.1 s of frames pass. Run splits a command into a verb and an argument
 * and acts on it: a scene load, a key press, a menu button, or a click on the Nth matching
 * component. It then runs frames and returns GetScreen's text. Both clicking and GetScreen find
 * objects through GetCanvasList and Collect, so they see the same active UI in the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of a run: the scenes, frames at a fixed step, and the commands that stand in
/// for clicks and keys (Program.cs lists them). Run returns what the screen shows afterwards.
/// </summary>
public class GameHost
{
	/// <summary>
	/// At 30 frames a second, RunSeconds rounds a duration to whole frames, so s_ClickSeconds is 3
	/// frames.
	/// </summary>
	private const float s_FrameSeconds = 1.0f / 30.0f;
	private const float s_ClickSeconds = 0.1f;
	private const string s_Nothing = "(nothing to click)";

	public GameHost(string _data_dir, string _save_dir)
	{
		Engine.Reset();
		Resources.SetRootFolder(_data_dir);
		Directory.CreateDirectory(_save_dir);
		Engine.SetPersistentDataPath(_save_dir);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
		Scenes.Register();
		SceneManager.LoadScene("MenuScene");
		// These frames let the menu scene run before Program prints the first screen.
		RunSeconds(s_ClickSeconds);
	}

	//------------------------------------------------------------------------//
	public string Run(string _command)
	{
		// Commands are lowercased and split on spaces with empty entries dropped, so "  Robot   2
		// " gives ["robot", "2"].
		string[] words = _command.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1] : string.Empty;
		int n;
		// A missing or non-numeric argument leaves n at 0, which Click rejects as out of range;
		// "level" and "sequence" then pass index -1.
		int.TryParse(argument, out n);
		KeyCode key;
		float seconds;

		string note = null;
		// An empty line gives an empty verb, which falls through to the default case.
		switch(words.Length > 0 ? words[0] : string.Empty)
		{
			case "new": note = ClickMenu(null, _loader => _loader.LoadNewGame()); break;
			// ClickMenu refuses when the save file is absent, just as the menu shows no button for
			// a missing save.
			case "continue": note = ClickMenu(SaveGameManager.GetSaveGamePath(), _loader => _loader.LoadFromSave()); break;
			case "level": note = ClickMenu(SaveGameManager.GetLevelSavePath(n - 1), _loader => _loader.LoadFromSequenceSave(n - 1)); break;
			case "slot":
			// "slot" and "load" do the same thing.
			case "load": note = Click<DebugSaveSlots>(1, _slots => _slots.LoadSlot(n)); break;
			case "save": note = Click<DebugSaveSlots>(1, _slots => _slots.SaveSlot(n)); break;
			case "sequence": note = Click<DebugSaveSlots>(1, _slots => _slots.LoadSequence(n - 1)); break;
			case "dev":
				// As the editor plays the game scene: a fresh start, where dev mode is on.
				Scenes.Set(typeof(MacroManager), "s_DevMode", true);
				SceneManager.LoadScene("GameScene");
				break;
			case "tunnel": SceneManager.LoadScene("TunnelScene"); break;
			case "menu": SceneManager.LoadScene("MenuScene"); break;
			case "robot": note = Click<RobotListItem>(n, _item => _item.OnClick()); break;
			case "option": note = Click<DialogOptionItem>(n, _item => _item.OnClick()); break;
			case "topic": note = Click<DialogFocusPointItem>(n, _item => _item.OnClick()); break;
			case "hint": note = Click<HintButton>(1, _button => _button.OnClick()); break;
			case "closehint": note = Click<HintDisplay>(1, _display => _display.Deactivate()); break;
			case "pause": note = Click<PauseMenuButton>(1, _button => _button.OnClick()); break;
			case "resume": note = Click<Button>(1, _button => _button.onClick.Invoke(), "Resume"); break;
			// "key" and "wait" match only when their argument parses; otherwise they reach the
			// default case and report an unknown command.
			case "key" when Enum.TryParse(argument, true, out key): Engine.PressKey(key); break;
			case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
				RunSeconds(seconds);
				// wait returns at once, without the extra 0.1 s every other command gets.
				return GetScreen();
			default: return "(unknown command)\n" + GetScreen();
		}

		// Scene loads and key presses get these frames too, so their effect is visible in the
		// returned screen.
		RunSeconds(s_ClickSeconds);
		return note == null ? GetScreen() : note + "\n" + GetScreen();
	}

	//------------------------------------------------------------------------//
	public void RunSeconds(float _seconds)
	{
		// Math.Round goes to the nearest frame: 0.04 s is 1.2 frames and runs 1, 0.01 s runs none,
		// and a negative time runs none.
		for(int i = (int)Math.Round(_seconds / s_FrameSeconds); i > 0; --i)
		{
			Engine.RunFrame(s_FrameSeconds);
		}
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// The menu's buttons each start a new loader; a button for a save is there only when the save is.
	/// </summary>
	private string ClickMenu(string _save_path, Action<LevelLoader> _on_click)
	{
		// && binds tighter than ||, so the click fails outside the menu, or when a save path is
		// given and its file is absent; "new" passes null and skips the file check.
		if(UnityEngine.Object.FindObjectOfType<MainMenuDisplay>() == null || _save_path != null && !File.Exists(_save_path))
		{
			return s_Nothing;
		}
		// Each click builds a new LevelLoader object to run the load.
		_on_click(new GameObject("LevelLoader").AddComponent<LevelLoader>());
		return null;
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// Clicks the _n-th (from 1) shown object of a kind (named _name, if given), in hierarchy order,
	/// when its Button (if it has one) takes clicks, as the event system would.
	/// </summary>
	private string Click<T>(int _n, Action<T> _on_click, string _name = null) where T : Component
	{
		List<T> list = new List<T>();
		foreach(Transform canvas in GetCanvasList())
		{
			Collect(canvas, list);
		}
		// With no name every item stays; with a name only objects named exactly that remain.
		list.RemoveAll(_item => _name != null && _item.name != _name);
		if(_n < 1 || _n > list.Count)
		{
			return s_Nothing;
		}
		Button button = list[_n - 1].GetComponent<Button>();
		// An object without a Button is always clicked; one with a Button needs it both
		// interactable and enabled.
		if(button != null && !(button.interactable && button.enabled))
		{
			return s_Nothing;
		}
		_on_click(list[_n - 1]);
		return null;
	}

	//------------------------------------------------------------------------//
	private static void Collect<T>(Transform _node, List<T> _list) where T : Component
	{
		// An inactive object hides its whole subtree, so its children are skipped even when their
		// own activeSelf is true.
		if(_node.gameObject.activeSelf)
		{
			T component = _node.GetComponent<T>();
			if(component != null)
			{
				_list.Add(component);
			}
			for(int i = 0; i < _node.childCount; ++i)
			{
				Collect(_node.GetChild(i), _list);
			}
		}
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// Only what is under a canvas is drawn and clicked; items the game has taken off it are not.
	/// </summary>
	private static List<Transform> GetCanvasList()
	{
		List<Transform> list = new List<Transform>();
		foreach(GameObject root in Engine.GetRootGameObjects())
		{
			// Only root objects named exactly "Canvas" count.
			if(root.name == "Canvas")
			{
				list.Add(root.transform);
			}
		}
		return list;
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// The shown UI texts in hierarchy order, indented by depth, as `object: text`; then the game's
	/// camera, lights, video, environment text, level and station, or the tunnel's car.
	/// </summary>
	public string GetScreen()
	{
		StringBuilder screen = new StringBuilder();
		List<Text> text_list = new List<Text>();
		foreach(Transform canvas in GetCanvasList())
		{
			Collect(canvas, text_list);
		}
		foreach(Text text in text_list)
		{
			// Disabled or empty texts are left out, but their child texts were collected
			// separately and still print.
			if(text.enabled && !string.IsNullOrEmpty(text.text))
			{
				int depth = 0;
				// Depth counts every ancestor, the canvas included, so a text directly under the
				// canvas gets two spaces of indent.
				for(Transform parent = text.transform.parent; parent != null; parent = parent.parent)
				{
					++depth;
				}
				// "(Clone)" is stripped so that instantiated items print under their prefab's
				// name.
				screen.Append(' ', 2 * depth).Append(text.name.Replace("(Clone)", "")).Append(": ").AppendLine(text.text);
			}
		}

		MacroManager macro_manager = MacroManager.GetInstance();
		if(macro_manager != null)
		{
			Camera camera = macro_manager.GetCameraManager().GetActiveCamera();
			screen.AppendLine("camera: " + (camera == null ? "none" : camera.name));
			TrainManager train_manager = macro_manager.GetTrainManager();
			Light[] light_list = (Light[])Scenes.Get(train_manager, "m_LightList");
			for(int i = 0; i < light_list.Length; ++i)
			{
				Color color = light_list[i].color;
				// Invariant formatting keeps the decimal point fixed, e.g. "light 0: 1.00 0.50
				// 0.00 x2.00".
				screen.AppendLine(FormattableString.Invariant($"light {i}: {color.r:0.00} {color.g:0.00} {color.b:0.00} x{light_list[i].intensity:0.00}"));
			}
			UnityEngine.Video.VideoClip clip = train_manager.GetBottomVideoPlayer().clip;
			screen.AppendLine("video: " + (clip == null ? "none" : clip.name));
			screen.AppendLine("environment: " + ((Text)Scenes.Get(Scenes.Get(train_manager, "m_TextScroller"), "m_Text")).text);
			int station_index = (int)Scenes.Get(macro_manager, "m_StationIndex");
			Station station = LevelUtil.GetGlobalData().GetStationByIndex(station_index);
			// Level and station are printed counting from 1; an index with no station prints
			// "none".
			screen.AppendLine("level " + (macro_manager.GetSequenceIndex() + 1) + ": " + LevelUtil.GetLevelData().GetDisplayName()
				+ ", station " + (station_index + 1) + ": " + (station == null ? "none" : StringUtil.GetStationName(station, station_index)));
		}

		// The car section does not depend on MacroManager and prints whenever a SubwayCar is
		// found.
		SubwayCar car = UnityEngine.Object.FindObjectOfType<SubwayCar>();
		if(car != null)
		{
			screen.AppendLine(FormattableString.Invariant($"speed: {(float)Scenes.Get(car, "_velocityKMH"):0.0} km/h"));
			screen.AppendLine("walls:" + GetPositionList((List<WallSection>)Scenes.Get(car, "_activeWalls")));
			screen.AppendLine("stations:" + GetPositionList((List<SubwayCarStation>)Scenes.Get(car, "_activeStations")));
		}
		return screen.ToString();
	}

	//------------------------------------------------------------------------//
	private static string GetPositionList<T>(List<T> _list) where T : Component
	{
		StringBuilder list = new StringBuilder();
		foreach(T item in _list)
		{
			// Each item adds " z" with one decimal, e.g. " 12.5 -40.0".
			list.Append(FormattableString.Invariant($" {item.transform.position.z:0.0}"));
		}
		return list.ToString();
	}
}
