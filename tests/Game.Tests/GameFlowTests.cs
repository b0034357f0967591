/*
 * Runs whole game flows through Play.Run command scripts and checks the rendered screen, save
 * files on disk and the train, track, camera, spawn and save-manager objects. Begin starts a host,
 * optionally on a copied data folder, and routes Engine.LogWriter into m_Log. xUnit disposes each
 * test's instance after the test, so Dispose makes every test fail if an exception was logged.
 * Time moves through "wait" commands, RunSeconds, or the frame-stepping helpers StepUntil and
 * GetOrder. These step in 1/30 s frames for at most 600 frames, which is 20 s of game time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using Xunit;

/// <summary>
/// Issue 4's jobs 1, 7-9 and 11-15 through the program's commands, then the rules they rest on;
/// each fails when an exception was logged.
/// </summary>
public class GameFlowTests : IDisposable
{
	/// <summary>
	/// One frame at 30 per second. The 600-frame caps below are therefore 20 s of game time.
	/// </summary>
	private const float s_Frame = 1.0f / 30.0f;

	// Ticket returned, mechanic told to leave, then "Can we move on?": the train is asked for Brass Row.
	private static readonly string[] s_ToBrassRow = { "new", "wait 8", "robot 1", "wait 3", "topic 1", "option 1", "wait 3", "option 5", "wait 2",
		"option 6", "wait 2", "robot 2", "wait 3", "topic 1", "option 1", "wait 3", "option 1", "wait 3", "option 4" };

	/// <summary>
	/// A new StringWriter for each test, because xUnit builds a new class instance per test.
	/// </summary>
	private StringWriter m_Log = new StringWriter();

	private GameHost Begin(string _data_dir = null)
	{
		GameHost host = Play.Start(_data_dir);
		Engine.LogWriter = m_Log;
		return host;
	}

	/// <summary>
	/// Runs after every test, including those with no log check of their own, and also after a test
	/// that only runs code to see that it does not throw.
	/// </summary>
	public void Dispose()
	{
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	private static void Has(string _screen, params string[] _part_list)
	{
		// Assert.All checks every part and reports all those missing, not just the first.
		Assert.All(_part_list, _part => Assert.Contains(_part, _screen));
	}

	private static float GetSpeed(string _screen)
	{
		// The invariant culture keeps '.' as the decimal mark on any machine. If no speed line is
		// found, the empty group makes float.Parse throw.
		return float.Parse(Regex.Match(_screen, @"speed: ([\d.]+) km/h").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	private static void StepUntil(GameHost _host, Func<bool> _done)
	{
		// Stops as soon as _done holds. The final assert fails the test if the 20 s cap ran out
		// first.
		for(int i = 0; i < 600 && !_done(); ++i)
		{
			_host.RunSeconds(s_Frame);
		}
		Assert.True(_done());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void NewGameShowsTitleTopicsAndSeatsTheLevelsRobots()
	{
		GameHost host = Begin();
		// One second in, the level title is shown and no robot is seated yet.
		string screen = Play.Run(host, "new", "wait 1");
		Has(screen, "LevelNumber: 1", "LevelName: The Night Line");
		Assert.DoesNotContain("Robot:", screen);
		// Both board and sit, the mechanic (LeftFront) first by the seat entrance order.
		screen = Play.Run(host, "wait 7");
		// The Regex requires the mechanic's line ("Mx.") to come before the conductor's.
		Assert.Matches(@"Robot: Mx\. .*\n.*Robot: Chief Vera Volt", screen);
		Has(screen, "Objective: Greet a passenger (0/1)");
		Has(Play.Run(host, "robot 1", "wait 3"), "Topic: Lost Ticket");
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void NextStationLeavesTravelsStopsAndSwapsRobots()
	{
		GameHost host = Begin();
		Play.Run(host, s_ToBrassRow);
		// The script ends by asking for Brass Row. One second later the next stop is shown, and
		// two seconds after that the train has left Ashgate and is moving.
		Has(Play.Run(host, "wait 1"), "Next stop: Brass Row");
		TrainMovement movement = LevelUtil.GetTrainManager().GetTrainMovement();
		Has(Play.Run(host, "wait 2"), "station 1: Ashgate");
		Assert.True(movement.GetSpeedParam() > 0.0f);

		// Thirty seconds after the request, the train has stopped at the second station. The
		// mechanic has gone and Pip Spark has boarded.
		string screen = Play.Run(host, "wait 27");
		Assert.True(movement.IsStopped());
		Has(screen, "station 2: Brass Row", "Robot: Chief Vera Volt", "Robot: Pip Spark");
		Assert.DoesNotContain("Robot: Mx.", screen);
		Assert.True(LevelUtil.GetRobotSpawnState().IsRobotDeparted("L1_Mechanic_mechanic"));
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void LevelCompleteStartsNextLevelWithTitleAndSaveThenMarksGameCompleted()
	{
		GameHost host = Begin();
		Play.Run(host, s_ToBrassRow);
		// At Brass Row, the conductor's second option ends level 1, and five seconds later level
		// 2's title shows.
		Has(Play.Run(host, "wait 30", "robot 2", "wait 3", "option 2", "wait 5"), "LevelNumber: 2", "LevelName: The Terminus");
		using(FileStream file = File.OpenRead(SaveGameManager.GetLevelSavePath(1)))
		{
			// The level-1 save path holds the save for sequence index 1, written when the next
			// level began.
			Assert.Equal(1, ((SaveGame)SerializeUtil.CreateBinaryFormatter().Deserialize(file)).m_SequenceIndex);
		}

		Has(Play.Run(host, "wait 8"), "Robot: Otto Gear");
		Assert.False(SaveGameManager.GetInstance().IsGameEverCompleted());
		// Talking to level 2's robot and picking its first option finishes the game.
		Play.Run(host, "robot 1", "wait 3", "option 1", "wait 5");
		Assert.True(SaveGameManager.GetInstance().IsGameEverCompleted());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void ContinueRestoresTheSaveWithItsOpenConversationAndALevelSaveStartsThatLevel()
	{
		string screen = Play.Run(Begin(), "new", "wait 8", "robot 1", "wait 3");
		string name = Regex.Match(screen, "RobotName: .*").Value;
		// The next hosts are built on the same save folder, so they find the files the first host
		// wrote.
		string save_dir = Application.persistentDataPath;

		GameHost host = new GameHost(Play.GetShippedData(), save_dir);
		screen = Play.Run(host, "continue", "wait 1");
		// "continue" reopens the same robot's conversation, and the objective shows its progress
		// rather than 0/1.
		Has(screen, name, "Option: See you around.");
		Assert.DoesNotContain("Greet a passenger (0/1)", screen);
		// Option 7 is the exit here, so the screen returns to the robot list.
		Has(Play.Run(host, "option 7", "wait 3"), "Robot: Chief Vera Volt");

		// "level 1" on a fresh host starts that level from its start, so the objective is back at
		// 0/1.
		Has(Play.Run(new GameHost(Play.GetShippedData(), save_dir), "level 1", "wait 8"),
			"level 1: The Night Line", "Objective: Greet a passenger (0/1)", "Robot: Chief Vera Volt");
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void PauseButtonShowsPauseMenuAndStopsTimeUntilResumedOrLeft()
	{
		GameHost host = Begin();
		// With no pause menu open, "resume" finds nothing to click.
		Assert.StartsWith("(nothing to click)", Play.Run(host, "new", "wait 8", "resume"));
		host.Run("robot 1");
		string screen = host.Run("pause");
		Has(screen, "PauseTitle: Paused");
		// The screen is unchanged after 5 s with timeScale 0, so the conductor's line has not
		// typed on while paused.
		Assert.Equal(screen, Play.Run(host, "wait 5"));
		Assert.Equal(0.0f, Time.timeScale);
		Assert.DoesNotContain("This is the Red Line.", screen);
		screen = Play.Run(host, "resume", "wait 4");
		Has(screen, "NPCLine: This is the Red Line.");
		Assert.DoesNotContain("Paused", screen);

		// Leaving through the pause menu goes back to the main menu, where "new" starts a fresh
		// game.
		Play.Run(host, "pause", "menu");
		Has(Play.Run(host, "new", "wait 8"), "Robot: Chief Vera Volt", "Robot: Mx.");
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void LoadingASaveMadeInAGunPoseRunsWithoutError()
	{
		GameHost host = Begin();
		// The save is made while the player says "Dim the lights?", and reloading it brings that
		// line back.
		Has(Play.Run(host, "new", "wait 8", "robot 2", "wait 4", "option 3", "wait 4", "option 1", "wait 4", "save 1", "load 1", "wait 2"),
			"PlayerLine: Dim the lights?");

		// A body without a robot that does not always look around is in no gun pose.
		Scenes.Set(LevelUtil.GetPlayerRobot().GetRobotAnimation(), "m_AlwaysDoAmbient", false);
		Play.Run(host, "wait 1");
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void DebugSlotsSaveAndLoadInGameAndFromMenuAndSequenceStartsALevel()
	{
		GameHost host = Begin();
		Play.Run(host, "new", "wait 8");
		// The slot is saved before the first talk, so loading it undoes the objective progress the
		// talk makes.
		Has(host.Run("save 1"), "SaveSlot: Slot 1 Saved");
		Assert.DoesNotContain("Greet a passenger (0/1)", Play.Run(host, "robot 1", "wait 3", "option 7", "wait 3"));
		Has(Play.Run(host, "load 1", "wait 1"), "Objective: Greet a passenger (0/1)", "Robot: Chief Vera Volt");

		// A fresh host on the same folder loads slot 1 from the menu. "sequence 2" then starts
		// level 2, whose robots replace level 1's.
		host = new GameHost(Play.GetShippedData(), Application.persistentDataPath);
		Has(Play.Run(host, "slot 1", "wait 1"), "Objective: Greet a passenger (0/1)", "Robot: Chief Vera Volt");
		Has(Play.Run(host, "sequence 2", "wait 1"), "LevelNumber: 2", "LevelName: The Terminus");
		string screen = Play.Run(host, "wait 8");
		Has(screen, "Robot: Otto Gear");
		Assert.DoesNotContain("Vera Volt", screen);
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void CameraCutsFollowTheirDelayAndHoldTimes()
	{
		GameHost host = Begin();
		Play.Run(host, "new", "wait 8", "robot 1");
		// Clicked at 0: the character camera after the 1.5 s delay; the options (about 2.2 s) ask
		// for the player camera 1.5 s later; held 5 s, it gives way to the character 1.5 s later.
		float time = 0.1f;
		foreach((float at, string camera) in new[] { (1.3f, "L1 Wide"), (1.8f, "L1 Character 2"), (3.5f, "L1 Character 2"), (3.9f, "L1 Player 2"),
			(10.0f, "L1 Player 2"), (10.5f, "L1 Character 2") })
		{
			host.RunSeconds(at - time);
			time = at;
			// The "\n" makes the match end at the camera name, so "L1 Character 2" would not pass
			// for a longer name.
			Has(host.GetScreen(), "camera: " + camera + "\n");
		}
		// After the exit (option 7), the wide camera returns.
		Has(Play.Run(host, "option 7", "wait 4"), "camera: L1 Wide");

		// A character camera asked for another robot while one is shown cuts to that robot.
		CameraManager cameras = LevelUtil.GetCameraManager();
		RobotSpawnState spawns = LevelUtil.GetRobotSpawnState();
		// A direct request for the conductor cuts to camera 1. Asking next for the mechanic moves
		// to camera 2 without going back to wide.
		cameras.SetCharacterCamera(spawns.GetRobotSpawnById("L1_Conductor_conductor"), false);
		Has(Play.Run(host, "wait 2"), "camera: L1 Character 1\n");
		cameras.SetCharacterCamera(spawns.GetRobotSpawnById("L1_Mechanic_mechanic"), false);
		Has(Play.Run(host, "wait 2"), "camera: L1 Character 2\n");
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void GameSceneStartedDirectlyStartsANewGameWithTheCommentaryRobot()
	{
		GameHost host = Begin();
		// "dev" starts the game scene directly. It starts a new game in which a commentary robot
		// is listed before the level's own robots.
		string screen = Play.Run(host, "dev", "wait 8");
		Has(screen, "level 1: The Night Line");
		Assert.Matches(@"Robot: Commentary\n.*Robot: Mx\. .*\n.*Robot: Chief Vera Volt", screen);
		Has(Play.Run(host, "robot 1", "wait 3"), "NPCLine: Commentary: this one car is the whole game.");
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void TunnelRideRecyclesWallsStopsAtAStationAndSKeyRestarts()
	{
		GameHost host = Begin();
		// Twenty pooled walls have carried the car 277 km: those behind went back to the pool.
		string screen = Play.Run(host, "tunnel", "wait 9990");
		Assert.Equal(100.0f, GetSpeed(screen));
		Assert.Matches(@"walls:( -?[0-3]?\d\.\d)+\n", screen);
		// Polls 0.1 s at a time for up to 300 s until the speed leaves 100, which happens once a
		// station comes.
		for(int i = 0; i < 3000 && GetSpeed(screen) == 100.0f; ++i)
		{
			screen = Play.Run(host, "wait 0.1");
		}
		Assert.Matches(@"stations: \S", screen);
		// The car slows in a few seconds: between 35 and 65 after 1.4 s and stopped 1.6 s later.
		// It then stays stopped until S is pressed, and S ramps it back up at the same pace.
		Assert.InRange(GetSpeed(Play.Run(host, "wait 1.4")), 35.0f, 65.0f);
		Assert.Equal(0.0f, GetSpeed(Play.Run(host, "wait 1.6")));
		Assert.Equal(0.0f, GetSpeed(Play.Run(host, "wait 10")));
		host.Run("key S");
		Assert.InRange(GetSpeed(Play.Run(host, "wait 1.4")), 35.0f, 65.0f);
		Assert.Equal(100.0f, GetSpeed(Play.Run(host, "wait 1.6")));

		// Every pooled wall laid: the tunnel waits for one to come back.
		UnityEngine.Object.FindObjectOfType<SubwayCar>().NewWallCutoff = 100000.0f;
		Assert.Equal(100.0f, GetSpeed(Play.Run(host, "wait 2")));
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void SaveGameManagerBatchesDefersAndCopiesSaves()
	{
		GameHost host = Begin();
		Play.Run(host, "new", "wait 8");
		SaveGameManager saves = SaveGameManager.GetInstance();
		string path = SaveGameManager.GetSaveGamePath();
		Action<float, bool> expect = (_seconds, _saved) =>
		{
			host.RunSeconds(_seconds);
			// The file is first overwritten with one byte ("x"), so a length over 1 shows a real
			// save was written.
			Assert.Equal(_saved, new FileInfo(path).Length > 1);
		};
		// Written after a 0.5 s quiet spell, or 5 s after the first of a run of requests.
		File.WriteAllText(path, "x");
		saves.RequestSave();
		expect(0.4f, false);
		// Written between 0.4 and 0.6 s after the request, once the 0.5 s quiet spell has passed.
		expect(0.2f, true);
		File.WriteAllText(path, "x");
		for(int i = 0; i < 17; ++i)
		{
			saves.RequestSave();
			// Requests every 0.3 s never leave 0.5 s of quiet. The write comes at the 17th check,
			// 5.1 s after the first request, through the 5 s limit.
			expect(0.3f, i == 16);
		}

		// Every flag blocks; the save waits and goes once the last is cleared.
		File.WriteAllText(path, "x");
		saves.SetDisableFlag(SaveGameManager.SaveDisableFlag.Macro, true);
		saves.SetDisableFlag(SaveGameManager.SaveDisableFlag.Sequence, true);
		saves.RequestSave();
		// Six seconds is past the 5 s limit, yet nothing is written while a flag is set.
		host.RunSeconds(6.0f);
		saves.SetDisableFlag(SaveGameManager.SaveDisableFlag.Macro, false);
		expect(0.2f, false);
		saves.SetDisableFlag(SaveGameManager.SaveDisableFlag.Sequence, false);
		expect(0.2f, true);

		// A level save asked for while disabled is still copied once saving may go on.
		saves.SetDisableFlag(SaveGameManager.SaveDisableFlag.Macro, true);
		// The level save is kept while saving is blocked and copied within 0.2 s of the flag
		// clearing.
		saves.AttemptSaveImmediate(1);
		host.RunSeconds(1.0f);
		Assert.False(File.Exists(SaveGameManager.GetLevelSavePath(1)));
		saves.SetDisableFlag(SaveGameManager.SaveDisableFlag.Macro, false);
		host.RunSeconds(0.2f);
		Assert.True(File.Exists(SaveGameManager.GetLevelSavePath(1)));

		// A slot asked for while a dialog node plays is written once the node is done.
		Play.Run(host, "robot 2", "save 2", "wait 0.5");
		Assert.False(File.Exists(SaveGameManager.GetDebugSlotPath(2)));
		Play.Run(host, "wait 3");
		Assert.True(File.Exists(SaveGameManager.GetDebugSlotPath(2)));
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void TrainBrakesInsideItsStopDistanceWithinTheClampsAndNeverPassesTheStation()
	{
		GameHost host = Begin();
		Play.Run(host, "new", "wait 8");
		TrainMovement movement = LevelUtil.GetTrainManager().GetTrainMovement();
		TrackGenerator track = LevelUtil.GetTrainManager().GetTrackGenerator();
		// From full speed (100) at 100..200 a second: the first stop brakes once inside v^2/2a = 50,
		// the second is asked for only 20 away, so it brakes at the upper clamp.
		foreach(float stop_at in new[] { 1000.0f, 20.0f })
		{
			movement.StartMoving();
			StepUntil(host, movement.IsTravelling);
			movement.RequestStation();
			StepUntil(host, () => track.IsReadyForStation() && track.GetDistanceToNextStation() < stop_at);
			movement.StopAtStation();
			StepUntil(host, () => movement.GetSpeedParam() < 1.0f);
			// Once the speed parameter falls below 1, the station is at most min(stop_at, 50) and
			// at least 10 less away: 40..50 for the first stop and 10..20 for the second.
			Assert.InRange(track.GetDistanceToNextStation(), Math.Min(stop_at, 50.0f) - 10.0f, Math.Min(stop_at, 50.0f));
			for(float speed = movement.GetSpeedParam(); !movement.IsStopped(); speed = movement.GetSpeedParam())
			{
				host.RunSeconds(s_Frame);
				// The train must never run past the stopping point on any frame.
				Assert.True(track.GetDistanceToNextStation() >= 0.0f);
				// Frames near zero speed are skipped, since the last step can be cut short.
				if(movement.GetSpeedParam() > 0.0101f)
				{
					// The speed parameter times 100 is the speed, so each frame's drop gives a
					// deceleration per second. It must be 99..201 for the first stop and 199..201
					// for the 20 m stop, which brakes at the upper clamp.
					Assert.InRange((speed - movement.GetSpeedParam()) * 100.0f / s_Frame, stop_at < 50.0f ? 199.0f : 99.0f, 201.0f);
				}
			}
			TrackStation station = track.GetLastStation();
			// The station's position plus its stopping point is 0, to 3 decimals, when the train
			// comes to rest exactly at that point.
			Assert.Equal(0.0f, station.transform.localPosition.z + station.GetStoppingPoint(), 3);
		}
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void TrackLaysAStationOnlyWhenAskedRecyclesAndKeepsItThroughSaveAndApply()
	{
		Play.Run(Begin(), "new", "wait 8");
		TrackGenerator track = LevelUtil.GetTrainManager().GetTrackGenerator();
		// 2 km unasked: the station left behind is recycled, none is laid, the track stays short.
		for(int i = 0; i < 200; ++i)
		{
			// 200 × 10 m = 2 km without asking for a station.
			track.AdvancePosition(10.0f, false);
		}
		Assert.False(track.IsReadyForStation());
		Assert.Null(track.GetLastStation());
		Assert.InRange(track.GetSaveGameData().m_NodeList.Length, 4, 10);

		// The true argument asks for a station. Stepping on until the track is ready leaves it 400
		// to 600 m ahead.
		track.AdvancePosition(10.0f, true);
		while(!track.IsReadyForStation())
		{
			track.AdvancePosition(10.0f, false);
		}
		float distance = track.GetDistanceToNextStation() - 150.0f;
		Assert.InRange(distance, 250.0f, 450.0f);
		track.AdvancePosition(150.0f, false);
		// Advancing 150 m shortens the distance by exactly 150, to 2 decimals, so the laid station
		// does not move.
		Assert.Equal(distance, track.GetDistanceToNextStation(), 2);

		// The requested station already laid is still the one to stop at once its save is applied.
		track.ApplySaveGameData(track.GetSaveGameData());
		Assert.True(track.IsReadyForStation());
		Assert.Equal(distance, track.GetDistanceToNextStation(), 2);
		track.AdvancePosition(distance, false);
		Assert.False(track.IsReadyForStation());
		// Advancing the remaining distance puts the station's stopping point at 0, and no station
		// is pending any more.
		Assert.Equal(0.0f, track.GetLastStation().transform.localPosition.z + track.GetLastStation().GetStoppingPoint(), 2);
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void TrainManagerDropsUnknownLightsAndAppliesItsSaveAtOnce()
	{
		GameHost host = Begin();
		Play.Run(host, "new", "wait 8");
		TrainManager train = LevelUtil.GetTrainManager();
		// The default setting for light index 9 is for a light the train does not have. Applying
		// the defaults must then log no exception.
		train.SetDefaultLightSetting(new DynamicLightSetting { m_Index = 9 });
		train.DefaultAllLights(0.0f);

		// Saved mid-fade, applied during another fade: the saved values at once, and they stay.
		train.ApplyLightSetting(new DynamicLightSetting { m_Color = new Color(1.0f, 0.0f, 0.0f, 1.0f), m_Intensity = 2.0f }, 1.0f);
		host.RunSeconds(0.5f);
		string light = Regex.Match(host.GetScreen(), "light 0: .*").Value;
		SaveTrainManager save = train.GetSaveGameData();
		// A second fade starts and the bottom video's clip is cleared, so the save must undo both.
		train.ApplyLightSetting(new DynamicLightSetting { m_Color = new Color(0.0f, 0.0f, 1.0f, 1.0f) }, 2.0f);
		train.GetBottomVideoPlayer().clip = null;
		host.RunSeconds(0.5f);
		train.ApplySaveGameData(save);
		// Right after the save is applied, the light line equals the mid-fade one recorded. One
		// second later it still does, so the interrupted fade does not carry on.
		Has(host.GetScreen(), light + "\n");
		host.RunSeconds(1.0f);
		Has(host.GetScreen(), light + "\n", "video: Tunnel");
		Assert.True(train.GetDoorForSide(TrainManager.Side.Right).IsFullyOpen());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void RobotSpawnConditionsGateBySequenceAndCombineAllOrAny()
	{
		Play.Run(Begin(), "new", "wait 1");
		RobotSpawnState state = LevelUtil.GetRobotSpawnState();
		RobotSpawn conductor = state.GetRobotSpawnById("L1_Conductor_conductor");
		RobotSpawn master = state.GetRobotSpawnById("L2_Stationmaster_stationmaster");
		// Empty lists: spawns in its own level only, never exits. Any: one true condition (True)
		// is enough, in the spawn's level only; none true fails.
		Assert.True(conductor.CheckSpawnCondition(0));
		// The conductor spawns only at sequence index 0 and never exits. The level 2 stationmaster
		// does not spawn at index 0.
		Assert.False(conductor.CheckSpawnCondition(1) || conductor.CheckExitCondition() || master.CheckSpawnCondition(0));
		Assert.True(master.CheckSpawnCondition(1));
		// Only the first three conditions are kept. With none of them true, the "any" rule fails.
		Scenes.Set(master, "m_SpawnConditionList", ((RobotCondition[])Scenes.Get(master, "m_SpawnConditionList")).Take(3).ToArray());
		Assert.False(master.CheckSpawnCondition(1));
		// All: one condition holding is not enough.
		LevelUtil.GetVariableState().SetVariable("mechanic_leaving");
		// The mechanic's exit needs all its conditions, and only one variable is set here.
		Assert.False(state.GetRobotSpawnById("L1_Mechanic_mechanic").CheckExitCondition());
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// The order in which the named robots first meet _done, frame by frame.
	/// </summary>
	private static List<string> GetOrder(GameHost _host, string[] _names, Func<string, bool> _done)
	{
		List<string> order = new List<string>();
		for(int i = 0; i < 600 && order.Count < _names.Length; ++i)
		{
			_host.RunSeconds(s_Frame);
			// Names that meet _done in the same frame are added in _names order. The loop stops
			// once all are found or 600 frames have run.
			order.AddRange(_names.Where(_name => !order.Contains(_name) && _done(_name)).ToList());
		}
		return order;
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void StationRobotsBoardInSeatEntranceOrderAndLeaveInSeatExitOrder()
	{
		string shipped = Play.GetShippedData();
		// A fresh folder each run, so the edited level never touches the data in use by other
		// tests.
		string data_dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + "-data");
		foreach(string file in Directory.GetFiles(shipped, "*.json", SearchOption.AllDirectories))
		{
			string target = data_dir + file.Substring(shipped.Length);
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		// Three robots listed in neither order, all leaving once "go" is set.
		string[] names = { "Ann", "Bea", "Cy" };
		string[] seats = { "LeftBack", "RightFront", "LeftFront" };
		string spawns = string.Join(",", names.Select((_name, _i) => ("{'m_RobotId': '" + _name + "', 'm_DialogData': 'Dialogs/L1_Courier', 'm_SpawnConditionList': [], "
			+ "'m_ExitConditionList': [{'m_Condition': 'VariableSet', 'm_VariableName': 'go'}], 'm_Seat': '" + seats[_i] + "', 'm_AmbientParams': {}, "
			+ "'m_OverrideName': '" + _name + "'}").Replace('\'', '"')));
		string level = Path.Combine(data_dir, "Levels", "Level1.json");
		// (?s) lets ".*?" span lines. Being lazy, it stops at the first "]," followed by
		// m_ObjectiveList, and $1 puts that key back.
		File.WriteAllText(level, Regex.Replace(File.ReadAllText(level), @"(?s)""m_RobotSpawnList"": \[.*?\],(\s*""m_ObjectiveList"")", "\"m_RobotSpawnList\": [" + spawns + "],$1"));

		GameHost host = Begin(data_dir);
		Play.Run(host, "new", "wait 0.5");
		// The robots are keyed by their override names, which are the three names above.
		Dictionary<string, Robot> robots = LevelUtil.GetRobotSpawnState().GetIdToRobotMap().Values.ToDictionary(_robot => _robot.GetName());
		// Boarding follows seat entrance order: LeftFront (Cy), RightFront (Bea), then LeftBack
		// (Ann), not the listed order.
		Assert.Equal(new[] { "Cy", "Bea", "Ann" }, GetOrder(host, names, _name => !robots[_name].IsReadyToEnter()));
		Play.Run(host, "wait 8");
		LevelUtil.GetVariableState().SetVariable("go");
		// Leaving follows seat exit order, a different one: Ann, Cy, then Bea.
		Assert.Equal(new[] { "Ann", "Cy", "Bea" }, GetOrder(host, names, _name => !host.GetScreen().Contains("Robot: " + _name)));
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void CoreTimeStringsStepsAndAngles()
	{
		// 59.2 s shows as 01:00, so a part second counts as a whole one. Hours are added only when
		// needed.
		Assert.Equal("01:00", StringUtil.GetTimeString(59.2f));
		Assert.Equal("01:00:05", StringUtil.GetTimeString(3605.0f));
		// Steps from 1 toward 2 by 10 × 1 but stops at 2. The second call steps down from 2 by 0.5
		// × 1 to 1.5.
		Assert.Equal(2.0f, MathUtil.DeltLinearF(1.0f, 2.0f, 10.0f, 1.0f));
		Assert.Equal(1.5f, MathUtil.DeltLinearF(2.0f, 1.0f, 0.5f, 1.0f));
		// 170 + 100 = 270 is wrapped to -90.
		Assert.Equal(-90.0f, MathUtil.AddAngle(170.0f, 100.0f), 3);
	}
}
