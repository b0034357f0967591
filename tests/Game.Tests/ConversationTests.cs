/*
 * Drives the game through text commands on a GameHost ("robot N", "topic N", "option N", "hint")
 * and checks the rendered screen together with game state to verify how conversations work: lines
 * typed out, options filtered and ordered, dialog actions, checkpoints, hints, text replacements
 * and notices. StartNewGame builds the host, routes Engine.LogWriter into m_Log and waits until
 * the robots are seated. Watch then advances time in quarter-second steps while collecting
 * notices. Say picks options by their text, not their position. Private animator and animation
 * fields are read through Scenes.Get by name. Most tests end by checking that no "Exception"
 * reached the log.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using Xunit;

/// <summary>
/// Issue 4, jobs 2 to 6 and 10 on the shipped data, then the dialog and state rules they rest on.
/// </summary>
public class ConversationTests
{
	/// <summary>
	/// xUnit makes a new instance of the class for each test, so this log and the notice list below
	/// start empty in every test.
	/// </summary>
	private StringWriter m_Log = new StringWriter();
	/// <summary>
	/// Consecutive repeats are collapsed by Watch. The same notice is recorded again only when
	/// another notice came between, as with "New topic: Route Map" in the last test.
	/// </summary>
	private List<string> m_NoticeList = new List<string>();

	//------------------------------------------------------------------------//
	private GameHost StartNewGame()
	{
		GameHost host = Play.Start();
		// Set before "new", so anything logged while the new game is set up is captured.
		Engine.LogWriter = m_Log;
		// Eight seconds is long enough for both level 1 robots to board and sit, as GameFlowTests
		// checks.
		Play.Run(host, "new", "wait 8");
		return host;
	}

	//------------------------------------------------------------------------//
	// Lets time pass, keeping each notice shown on the way; returns the last screen.
	private string Watch(GameHost _host, float _seconds)
	{
		// Each 0.25 s is exact in binary, so 3 s gives exactly 12 steps. With _seconds 0 no time
		// passes and the screen right after a click is returned, which Say(..., 0) relies on.
		for(float time = 0.0f; time < _seconds; time += 0.25f)
		{
			_host.RunSeconds(0.25f);
			// Only the first "Notice: " line is taken, and '.' stops at the line end. A notice is
			// sampled every quarter second, so one that shows and goes inside a single step would
			// be missed.
			Match notice = Regex.Match(_host.GetScreen(), "Notice: (.*)");
			// Only the last recorded notice is compared, so a notice sampled over many steps is
			// stored once.
			if(notice.Success && (m_NoticeList.Count == 0 || m_NoticeList[m_NoticeList.Count - 1] != notice.Groups[1].Value))
			{
				m_NoticeList.Add(notice.Groups[1].Value);
			}
		}
		return _host.GetScreen();
	}

	//------------------------------------------------------------------------//
	// Clicks the shown option with this text, then watches.
	private string Say(GameHost _host, string _text, float _seconds = 3.0f)
	{
		// The pattern is not anchored, so "TopicOption: ..." lines also match. That is how Say can
		// click a topic's reply such as "About the lost ticket...". The option command is 1-based:
		// the third listed option is sent as "option 3".
		List<string> option_list = Regex.Matches(_host.GetScreen(), "Option: (.*)").Select(_match => _match.Groups[1].Value).ToList();
		Assert.Contains(_text, option_list);
		_host.Run("option " + (option_list.IndexOf(_text) + 1));
		return Watch(_host, _seconds);
	}

	//------------------------------------------------------------------------//
	// The conductor's Offer, its gun's Offer and the player's Take animator bools.
	private static float[] GetPassBools(Robot _conductor)
	{
		Animator[] animator_list = { _conductor.GetRobotAnimation().GetAnimator(), ((RobotGun)Scenes.Get(_conductor, "m_GunInstance")).GetAnimator(),
			LevelUtil.GetPlayerRobot().GetRobotAnimation().GetAnimator() };
		string[] name_list = { "Offer", "Offer", "Take" };
		// Parameters are stored as floats, so a true bool reads 1 and a false one 0.
		// GetValueOrDefault also gives 0 for a parameter never set, matching the all-zero check
		// after "Put it away."
		return animator_list.Select((_animator, _i) => ((Dictionary<string, float>)Scenes.Get(_animator, "m_ParameterMap")).GetValueOrDefault(name_list[_i])).ToArray();
	}

	//------------------------------------------------------------------------//
	// The target engaged weights of the conductor and the player.
	private static float[] GetEngageWeights(Robot _conductor)
	{
		return new[] { _conductor.GetRobotAnimation(), LevelUtil.GetPlayerRobot().GetRobotAnimation() }
			.Select(_animation => (float)Scenes.Get(_animation, "m_TargetEngageWeight")).ToArray();
	}

	//------------------------------------------------------------------------//
	// Runs until light 0 first moves off its current value and returns its intensity then.
	private static float GetFirstFadeIntensity(GameHost _host)
	{
		// The greedy ".*" before 'x' makes the group take the text after the last 'x' on the line.
		// For "light 0: 1.00 0.30 0.30 x0.50" that is "0.50".
		string start = Regex.Match(_host.GetScreen(), "light 0: .*x(.*)").Groups[1].Value;
		string intensity = start;
		// Polls at most 50 × 0.1 s = 5 s. If nothing changes, the starting value is returned, and
		// it fails the caller's 0.51..0.99 range for a full or half light.
		for(int i = 0; i < 50 && intensity == start; ++i)
		{
			_host.RunSeconds(0.1f);
			intensity = Regex.Match(_host.GetScreen(), "light 0: .*x(.*)").Groups[1].Value;
		}
		// The first changed value is caught mid-fade, so a strict in-between range shows the light
		// fades rather than jumping.
		return float.Parse(intensity, CultureInfo.InvariantCulture);
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void ConversationTypesLinesOffersFilteredOptionsAndExitShowsTheList()
	{
		GameHost host = StartNewGame();

		// Robot 1 is the mechanic, listed first. The greeting is still being typed right after the
		// click, so only the placeholder shows.
		string screen = host.Run("robot 1");
		Assert.Contains("NPCLine: ...", screen);
		Assert.DoesNotContain("Evening.", screen);

		// After 3 s the lines are typed and the options are offered. "Forget the nickname." needs
		// the nickname to be set first.
		screen = Watch(host, 3);
		Assert.Contains("NPCLine: This is the Red Line.", screen);
		Assert.Contains("Option: Call me Sparky.", screen);
		Assert.DoesNotContain("Option: Forget the nickname.", screen);
		// RobotPresent (the conductor) and RobotNotPresent (the courier) both hold.
		Assert.Contains("Option: What about the conductor?", screen);
		Assert.Contains("Option: Is the courier aboard?", screen);

		// With no time watched, the screen shows the player's own line as a placeholder and hides
		// every option while it types.
		screen = Say(host, "Call me Sparky.", 0);
		Assert.Contains("PlayerLine: ...", screen);
		Assert.DoesNotContain("Option:", screen);

		screen = Watch(host, 2);
		Assert.Contains("PlayerLine: Call me Sparky.", screen);
		Assert.Contains("Option: Forget the nickname.", screen);
		Assert.DoesNotContain("Option: Call me Sparky.", screen);
		// The last "Option:" line on the screen must be the exit, so the exit stays last even
		// after the options change.
		Assert.EndsWith("Option: See you around.", Regex.Matches(screen, ".*Option: .*").Last().Value);

		// Exiting returns to the robot list with no NPC line left.
		screen = Say(host, "See you around.", 2);
		Assert.Contains("Robot: Chief Vera Volt", screen);
		Assert.DoesNotContain("NPCLine:", screen);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void DialogActionsChangeVariablesTopicsObjectivesHintsAndReadingSpeed()
	{
		GameHost host = StartNewGame();
		MacroSave macro_save = SaveGameManager.GetInstance().GetMacroSave();
		// Both values are read before the talk, so the checks are relative and hold whatever the
		// macro save or achievement list already held.
		float reading_speed = macro_save.m_ReadingSpeed;
		int achievement_count = SteamGameInterface.GetInstance().GetUnlockedAchievements().Count(_id => _id == "TICKET_RETURNED");

		host.Run("robot 1");
		Watch(host, 3);
		Assert.Equal("ticket", LevelUtil.GetHintState().GetCurrentHint().GetId());
		host.Run("topic 1");
		string screen = Say(host, "About the lost ticket...");
		Assert.Contains("Objective: Return the lost ticket (0/2)", screen);
		Assert.Contains("Topic: The Conductor", screen);
		Assert.DoesNotContain("Topic: Lost Ticket", screen);

		Assert.Contains("Sure thing, Sparky.", Say(host, "Call me Sparky."));
		Assert.True(LevelUtil.GetVariableState().IsVariableSet("nicknamed"));
		Say(host, "Could you talk faster?");
		Assert.Equal(reading_speed + 0.25f, macro_save.m_ReadingSpeed);
		// The file is read back with the game's own binary formatter. This shows the speed change
		// reached disk within the watched 3 s, not only memory.
		using(FileStream file = File.OpenRead(SaveGameManager.GetMacroSavePath()))
		{
			Assert.Equal(reading_speed + 0.25f, ((MacroSave)SerializeUtil.CreateBinaryFormatter().Deserialize(file)).m_ReadingSpeed);
		}
		Say(host, "Slower, please.");
		Assert.Equal(reading_speed, macro_save.m_ReadingSpeed);
		Say(host, "See you around.");

		// Robot 2 is the conductor. "Can we move on?" is only offered once the ticket is returned.
		host.Run("robot 2");
		screen = Watch(host, 3);
		Assert.Contains("Option: Any lost property?", screen);
		Assert.DoesNotContain("Option: Can we move on?", screen);
		host.Run("topic 1");
		Assert.Contains("Objective: Return the lost ticket (1/2)", Say(host, "You dropped your ticket."));
		screen = Say(host, "Yes, stamp it.");
		// Once the objective is complete, its line leaves the screen, and the hint it fed is
		// cleared.
		Assert.DoesNotContain("Objective: Return the lost ticket", screen);
		Assert.DoesNotContain("Option: Any lost property?", screen);
		Assert.Contains("Option: Can we move on?", screen);
		Assert.Null(LevelUtil.GetHintState().GetCurrentHint());
		// Job 4's achievement: the stamp unlocks it.
		Assert.Equal(achievement_count + 1, SteamGameInterface.GetInstance().GetUnlockedAchievements().Count(_id => _id == "TICKET_RETURNED"));

		// Ten seconds lets the queued notices show one after another. Superset ignores their order
		// and any other notices.
		Watch(host, 10);
		Assert.Superset(new HashSet<string> { "Objective complete: Greet a passenger", "New topic: The Conductor", "Topic removed: Lost Ticket",
			"New objective: Return the lost ticket", "Objective complete: Return the lost ticket" }, m_NoticeList.ToHashSet());
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void DialogActionsChangeLightsVideoTextCameraPosesAndAnimators()
	{
		GameHost host = StartNewGame();
		host.Run("robot 2");
		Watch(host, 3);
		Robot conductor = LevelUtil.GetRobotSpawnState().GetRobotById("L1_Conductor_conductor");

		// Clicked with no wait, so GetFirstFadeIntensity samples the fade from its start.
		Say(host, "Dim the lights?", 0);
		Assert.InRange(GetFirstFadeIntensity(host), 0.51f, 0.99f);
		Assert.Contains("light 0: 1.00 0.30 0.30 x0.50", Watch(host, 3));
		Assert.Equal(new[] { 1.0f, 1.0f }, GetEngageWeights(conductor));
		Say(host, "Lights back on.", 0);
		Assert.InRange(GetFirstFadeIntensity(host), 0.51f, 0.99f);
		Assert.Contains("light 0: 1.00 0.95 0.80 x1.00", Watch(host, 3));
		Assert.Equal(new[] { 0.5f, 0.5f }, GetEngageWeights(conductor));

		// The news clip also switches the environment text and makes "ScreenCamera" the active
		// named camera. Turning it off restores both and clears the named camera.
		string screen = Say(host, "Any news?");
		Assert.Contains("video: News", screen);
		Assert.Contains("environment: STORM OVER CINDER YARD", screen);
		Assert.Equal("ScreenCamera", LevelUtil.GetCameraManager().GetActiveNamedCamera());
		screen = Say(host, "Turn it off.");
		Assert.Contains("video: Tunnel", screen);
		Assert.Contains("environment: NEXT: BRASS ROW", screen);
		Assert.Null(LevelUtil.GetCameraManager().GetActiveNamedCamera());

		Say(host, "Show me your pass.");
		Assert.Equal(new[] { 1.0f, 1.0f, 1.0f }, GetPassBools(conductor));
		Say(host, "Put it away.");
		Assert.Equal(new[] { 0.0f, 0.0f, 0.0f }, GetPassBools(conductor));
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void TopicOptionIsHiddenUntilItsTopicButtonIsClicked()
	{
		GameHost host = StartNewGame();
		host.Run("robot 1");
		// No reply of its topic is offered yet: the button takes no clicks.
		Assert.Contains("(nothing to click)", host.Run("topic 1"));
		string screen = Watch(host, 3);
		Assert.Contains("Topic: Lost Ticket", screen);
		Assert.DoesNotContain("About the lost ticket...", screen);

		// After the options appear, the topic button shows but its reply stays hidden until this
		// click lists it as a TopicOption.
		Assert.Contains("TopicOption: About the lost ticket...", host.Run("topic 1"));
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void ReopenedConversationContinuesFromItsCheckpoint()
	{
		GameHost host = StartNewGame();
		host.Run("robot 1");
		Watch(host, 3);
		// A reply followed by an exit sets a checkpoint. Reopening starts from it, skipping the
		// greeting and the reply already chosen.
		Say(host, "Where are you headed?", 2);
		Say(host, "See you around.", 2);

		host.Run("robot 1");
		string screen = Watch(host, 3);
		Assert.Contains("NPCLine: Where were we?", screen);
		Assert.Contains("NPCLine: What's on your mind?", screen);
		Assert.DoesNotContain("Evening.", screen);
		Assert.Contains("Option: Call me Sparky.", screen);
		Assert.DoesNotContain("Option: Where are you headed?", screen);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void HintButtonShowsInfoFirstThenTheCurrentHint()
	{
		GameHost host = StartNewGame();
		// The first press shows general info, not the pending hint.
		Assert.Contains("Hint: Click a passenger to talk.", host.Run("hint"));
		string screen = host.Run("closehint");
		Assert.DoesNotContain("Hint: ", screen);
		// Clicked once and no hint pending: the button goes.
		Assert.DoesNotContain("HintButton", screen);

		host.Run("robot 1");
		// Talking to the mechanic sets the ticket hint, which brings the button back. It stays
		// after the hint is closed, since the hint is still pending.
		Assert.Contains("HintButton", Watch(host, 3));
		Assert.Contains("Hint: Give the lost ticket back to the conductor.", host.Run("hint"));
		screen = host.Run("closehint");
		Assert.DoesNotContain("Hint: ", screen);
		Assert.Contains("HintButton", screen);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void StartNodeThatEndsTheConversationClosesIt()
	{
		GameHost host = StartNewGame();
		// The shipped data has no such node: the mechanic's greeting is given an EndDialog action.
		DialogNode start_node = LevelUtil.GetRobotSpawnState().GetRobotById("L1_Mechanic_mechanic").GetDialogData().GetNodeById(0);
		// The change is made on the loaded dialog data in memory, so only this run sees it.
		start_node.EditorAddAction();
		start_node.GetActionList().Last().SetAction(DialogAction.Action.EndDialog);

		host.Run("robot 1");
		string screen = Watch(host, 4);
		Assert.DoesNotContain("NPCLine:", screen);
		Assert.Contains("Robot: Chief Vera Volt", screen);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	private static void AssertHistory(int _checkpoint, int[] _node_id_list)
	{
		DialogHistoryState history_state = LevelUtil.GetDialogHistoryState();
		DialogData dialog_data = LevelUtil.GetRobotSpawnState().GetRobotById("L1_Mechanic_mechanic").GetDialogData();
		Assert.Equal(_checkpoint, history_state.GetCheckpoint(dialog_data));
		// Assert.Equal compares the int array with the projected node ids element by element.
		Assert.Equal(_node_id_list, history_state.GetTraversedNodeList(dialog_data).Select(_node => _node.m_NodeId));
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void CheckpointKeepsHistoryFromTheLastReplyAndExitOrEndingRepliesAreNoCheckpoint()
	{
		GameHost host = StartNewGame();
		host.Run("robot 1");
		Watch(host, 3);
		Say(host, "See you around.", 2);
		// Reopening after only an exit, with no reply chosen.
		host.Run("robot 1");
		// No checkpoint: the greeting again, its objective step (a seen node) not counted twice.
		Assert.Contains("Evening.", Watch(host, 3));
		Assert.Equal(1, LevelUtil.GetObjectiveState().GetObjectiveProgress("meet"));
		Say(host, "Call me Sparky.", 2);
		Say(host, "See you around.", 2);
		// Node 3 is the reply, 1 the choice, -100 the exit, -101 the checkpoint line.
		AssertHistory(0, new[] { 3, 1, -100 });
		host.Run("robot 1");
		Watch(host, 3);
		// A checkpoint now exists, so the reopened talk begins with the checkpoint line -101
		// instead of the greeting.
		AssertHistory(1, new[] { -101, 1 });
		Assert.Contains("Fine, stranger.", Say(host, "Forget the nickname.", 2));
		Say(host, "Goodbye. [end the talk]", 3);
		// The talk ended through a reply, so the history keeps it (4) and the ending node (10),
		// and the checkpoint is still 0.
		AssertHistory(0, new[] { 4, 1, 10 });

		host.Run("robot 1");
		string screen = Watch(host, 3);
		// After an ending reply, reopening gives the checkpoint line exactly once and does not
		// replay the "stranger" reply.
		Assert.Single(Regex.Matches(screen, "Where were we\\?"));
		Assert.DoesNotContain("stranger", screen);
		Assert.Contains("Option: Call me Sparky.", screen);

		// A reply with no choice after it, as when its chain ends the talk, shows again without options.
		Say(host, "Call me Sparky.", 2);
		Say(host, "Goodbye. [end the talk]", 3);
		// Drops the two entries after the first, so the history ends on a reply with no choice
		// after it.
		LevelUtil.GetDialogHistoryState().GetTraversedNodeList(LevelUtil.GetRobotSpawnState().GetRobotById("L1_Mechanic_mechanic").GetDialogData()).RemoveRange(1, 2);
		host.Run("robot 1");
		screen = Watch(host, 3);
		Assert.Contains("Sure thing, Sparky.", screen);
		Assert.DoesNotContain("Option:", screen);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void ReplacementsTakeVolatileThenInstanceThenSavedThenGlobalValues()
	{
		StartNewGame();
		ReplacementState state = LevelUtil.GetReplacementState();
		Dictionary<string, string> instance_map = new Dictionary<string, string> { { "k", "instance" } };
		Dictionary<string, string> volatile_map = new Dictionary<string, string> { { "k", "volatile" } };
		List<SaveVolatile> used_list = new List<SaveVolatile>();

		// The volatile map wins over the instance map for the same key.
		Assert.Equal("a volatile b", state.ApplyReplacements("a #k# b", instance_map, volatile_map, used_list));
		state.SetReplacement("k", "saved", true);
		// The instance value beats the saved one, and used_list stays empty because no saved value
		// was used.
		Assert.Equal("instance", state.ApplyReplacements("#k#", instance_map, null, used_list));
		Assert.Empty(used_list);
		// With no maps, the saved value is used and recorded in used_list as a SaveVolatile
		// holding "saved".
		Assert.Equal("saved!", state.ApplyReplacements("#k#!", null, null, used_list));
		Assert.Equal("saved", Assert.Single(used_list).m_Value);

		// "line" has a global value before anything is set.
		Assert.Equal("Red Line", state.ApplyReplacements("#line#", null, null, null));
		state.SetReplacement("line", "Blue Line");
		state.SetReplacement("line", "Green Line");
		Assert.Equal("Green Line", state.ApplyReplacements("#line#", null, null, null));
		// Setting a key twice replaces its saved entry rather than adding a second one.
		Assert.Single(SaveGameManager.GetSaveGameInstance().m_ReplacementState, _save => _save.m_Key == "line");

		// An unknown key loses its hash marks but keeps its name, and a lone '#' with no partner
		// is left as it is.
		Assert.Equal("no zzz here #", state.ApplyReplacements("no #zzz# here #", null, null, null));
	}

	//------------------------------------------------------------------------//
	[Fact]
	public void ObjectiveAndTopicNoticesComeOnlyWhereTheirRulesSay()
	{
		GameHost host = StartNewGame();
		ObjectiveState objective_state = LevelUtil.GetObjectiveState();
		FocusPointState focus_point_state = LevelUtil.GetFocusPointState();

		// Three steps complete "find_ticket". The expected notices below show no "New objective"
		// notice for it, only its completion.
		objective_state.AddObjectiveProgress("find_ticket");
		objective_state.AddObjectiveProgress("find_ticket");
		// Clearing a point that was never set adds no notice. The true/false/true that follow give
		// New, Removed and New.
		focus_point_state.SetFocusPoint("map", false);
		focus_point_state.SetFocusPoint("map", true);
		objective_state.AddObjectiveProgress("find_ticket");
		focus_point_state.SetFocusPoint("map", false);
		focus_point_state.SetFocusPoint("map", true);
		// After the level is set up again, "map" is off but still counted as ever unlocked, and
		// "ticket" is on.
		focus_point_state.SetupNewLevel(LevelUtil.GetLevelData());

		Assert.Equal(1.0f, objective_state.GetObjectiveCompletePercent("find_ticket"));
		Assert.True(objective_state.IsObjectiveComplete("no_such_objective"));
		Assert.False(focus_point_state.CheckFocusPoint("map"));
		Assert.True(focus_point_state.CheckFocusPointEverUnlocked("map"));
		Assert.True(focus_point_state.CheckFocusPoint("ticket"));

		// Pushes the queued notices to the display. Watch then has 18 s to see each one in turn,
		// and here the exact order is checked.
		GameUI.GetInstance().GetNotificationDisplay().DisplayPending();
		Watch(host, 18);
		Assert.Equal(new[] { "New objective: Greet a passenger", "New topic: Lost Ticket", "Objective complete: Return the lost ticket",
			"New topic: Route Map", "Topic removed: Route Map", "New topic: Route Map" }, m_NoticeList);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}
}
