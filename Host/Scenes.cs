/*
 * Registers a builder for each of three scene names with the Engine, and the builder runs only
 * when the Engine calls it. Every build goes through Build, which runs the builder, then switches
 * on the roots queued by Root and empties that queue. The builders fill private serialized fields
 * by name through Set and SetAll, which walk the type hierarchy by reflection. The game builder
 * first reads the level data and dialogs to count cameras and lights. It then builds the UI,
 * train, bodies and audio, and gives the MacroManager its references last.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

using Selnelin;

/// <summary>
/// The game's three scenes, built in code as their scene files would hold them. Each root is made
/// inactive and activated once the scene is complete, in the order made, so every Awake finds its
/// fields set and the MacroManager is awake before the others ask it for level configs.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Holds the roots of the scene being built, in creation order. Build empties it after
	/// activating them, so between builds it holds nothing.
	/// </summary>
	private static List<GameObject> s_RootList = new List<GameObject>();

	public static void Register()
	{
		// Each builder is wrapped in a lambda, so nothing is built here; the work happens when the
		// Engine invokes that scene's callback.
		Engine.RegisterScene("MenuScene", () => Build(BuildMenu));
		Engine.RegisterScene("GameScene", () => Build(BuildGame));
		Engine.RegisterScene("TunnelScene", () => Build(BuildTunnel));
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// Sets a serialized field as a scene file sets it, found on the type or a base type.
	/// </summary>
	public static void Set(object _target, string _field, object _value)
	{
		// A Type target names a static field, so null is passed as the instance. The boxed _value
		// must match the field's type, or SetValue throws; for example, a float field needs 80.0f,
		// not an int.
		GetField(_target, _field).SetValue(_target is Type ? null : _target, _value);
	}

	//------------------------------------------------------------------------//
	public static object Get(object _target, string _field)
	{
		// For a static field, GetValue ignores its instance argument, so passing a Type target
		// through unchanged still reads the static value.
		return GetField(_target, _field).GetValue(_target);
	}

	//------------------------------------------------------------------------//
	private static FieldInfo GetField(object _target, string _field)
	{
		// The walk goes from the most derived type up through its bases, because DeclaredOnly
		// limits each lookup to one class. A base class's private fields are reached only this
		// way. The first match wins, so a derived field hides a base field of the same name.
		for(Type type = _target as Type ?? _target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(_field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if(field != null)
			{
				return field;
			}
		}
		// An unknown field name stops the scene build at once, instead of leaving the field at its
		// default.
		throw new MissingFieldException(_target.ToString(), _field);
	}

	//------------------------------------------------------------------------//
	private static T SetAll<T>(T _target, object[] _fields)
	{
		// _fields alternates name and value. For example, { "m_Length", 120.0f, "m_StoppingPoint",
		// 60.0f } sets two fields, with the names at even indices.
		for(int i = 0; i < _fields.Length; i += 2)
		{
			Set(_target, (string)_fields[i], _fields[i + 1]);
		}
		return _target;
	}

	//------------------------------------------------------------------------//
	private static T Add<T>(GameObject _object, params object[] _fields) where T : Component
	{
		// Adds the component and sets its fields in one call; with no pairs given, it returns the
		// new component untouched.
		return SetAll(_object.AddComponent<T>(), _fields);
	}

	//------------------------------------------------------------------------//
	private static void Build(Action _build)
	{
		// The builder only creates objects under inactive roots and fills their fields; none are
		// switched on until the loop below.
		_build();
		foreach(GameObject root in s_RootList)
		{
			// Roots switch on in the order Root made them. In the game scene the MacroManager root
			// is made first, so it comes first.
			root.SetActive(true);
		}
		// Emptied so that the next scene's build starts from no roots.
		s_RootList.Clear();
	}

	//------------------------------------------------------------------------//
	private static GameObject Root(string _name, bool _ui = false)
	{
		// UI roots get a RectTransform when they are created, so canvas children laid out under
		// them have a rect parent.
		GameObject root = _ui ? new GameObject(_name, typeof(RectTransform)) : new GameObject(_name);
		root.SetActive(false);
		s_RootList.Add(root);
		return root;
	}

	//------------------------------------------------------------------------//
	private static GameObject Node(string _name, Component _parent, float _x = 0.0f, float _y = 0.0f, float _z = 0.0f, float _yaw = 0.0f)
	{
		GameObject node = new GameObject(_name);
		// worldPositionStays is false, so the position and yaw set next are local to the parent.
		node.transform.SetParent(_parent.transform, false);
		node.transform.localPosition = new Vector3(_x, _y, _z);
		// Only yaw is set, and pitch and roll stay zero. For example, a yaw of -90 turns the
		// node's forward from +z to -x.
		node.transform.localEulerAngles = new Vector3(0.0f, _yaw, 0.0f);
		return node;
	}

	//------------------------------------------------------------------------//
	private static RectTransform Ui(string _name, Component _parent)
	{
		GameObject node = new GameObject(_name, typeof(RectTransform));
		node.transform.SetParent(_parent.transform, false);
		return (RectTransform)node.transform;
	}

	//------------------------------------------------------------------------//
	private static Text Label(string _name, Component _parent, string _text = "")
	{
		Text label = Ui(_name, _parent).gameObject.AddComponent<Text>();
		label.text = _text;
		return label;
	}

	//------------------------------------------------------------------------//
	private static GameObject UiPrefab(string _name)
	{
		// The RectTransform is added so the template carries a rect like the other UI nodes.
		GameObject prefab = Engine.CreatePrefab(_name);
		prefab.AddComponent<RectTransform>();
		return prefab;
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// A list item prefab: its own Text, shown as `name: text`, and a Button when it is clicked.
	/// </summary>
	private static T Item<T>(string _name, bool _button) where T : Component
	{
		GameObject prefab = UiPrefab(_name);
		// The Text sits on the prefab's own object and is written into the component's m_Text
		// field, so each list item labels itself through that field.
		T item = Add<T>(prefab, "m_Text", prefab.AddComponent<Text>());
		if(_button)
		{
			// Only clickable items get a Button; dialog line prefabs pass false.
			prefab.AddComponent<Button>();
		}
		return item;
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// An array of a private [Serializable] class nested in _owner, each element's fields from _fields.
	/// </summary>
	private static Array NestedList(Type _owner, string _type, int _count, Func<int, object[]> _fields)
	{
		// The nested class is private, so it is looked up by name with NonPublic rather than named
		// in code.
		Type type = _owner.GetNestedType(_type, BindingFlags.NonPublic);
		Array list = Array.CreateInstance(type, _count);
		for(int i = 0; i < _count; ++i)
		{
			// A nonPublic of true lets Activator use a non-public constructor. Each element gets
			// the pairs from _fields(i), so i is the element's index; for IntroPath that index is
			// the side.
			list.SetValue(SetAll(Activator.CreateInstance(type, true), _fields(i)), i);
		}
		return list;
	}

	//------------------------------------------------------------------------//
	private static Animator Anim(GameObject _object, string _controller)
	{
		Animator animator = _object.AddComponent<Animator>();
		// Controllers are loaded by name from the Animators resource folder. Resources.Load
		// returns null when no controller matches, which leaves the animator without a controller.
		animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/" + _controller);
		return animator;
	}

	//------------------------------------------------------------------------//
	private static Camera[] Cameras(Component _parent, params string[] _names)
	{
		// Makes one camera node per name, each at _parent's origin, and returns them in the same
		// order as _names.
		return Array.ConvertAll(_names, _name => Node(_name, _parent).AddComponent<Camera>());
	}

	//------------------------------------------------------------------------//
	private static void BuildMenu()
	{
		GameObject canvas = Root("Canvas", true);
		RectTransform menu = Ui("MainMenu", canvas.transform);
		Label("Title", menu, "Main Menu");
		// The MainMenuDisplay is added to the menu node inside the same call, so DebugSaveSlots
		// receives it as m_MainMenuDisplay.
		Add<DebugSaveSlots>(Ui("DebugSaveSlots", canvas.transform).gameObject, "m_MainMenuDisplay", menu.gameObject.AddComponent<MainMenuDisplay>());
	}

	//------------------------------------------------------------------------//
	private static void BuildGame()
	{
		// The level list from GlobalData drives everything built per level below: the camera sets,
		// the commentary dialogs and the light count.
		GlobalData global_data = Resources.Load<GlobalData>("GlobalData");
		LevelData[] level_list = global_data.GetLevelDataList();
		MacroManager macro_manager = Root("MacroManager").AddComponent<MacroManager>();

		// The data the scene is made for: each level's spawns and commentary dialog, and the
		// cameras and lights their dialogs name.
		List<DialogData> dialog_list = new List<DialogData>();
		List<DialogData> commentary_list = new List<DialogData>();
		// Starts at 1, so at least one light is built even if no level or dialog names a light
		// index.
		int num_lights = 1;
		MacroManager.LevelConfig[] config_list = new MacroManager.LevelConfig[level_list.Length];
		for(int i = 0; i < level_list.Length; ++i)
		{
			// A prefix such as "L1 " for index 0 keeps camera names unique across levels.
			string level = "L" + (i + 1) + " ";
			int num_spawns = level_list[i].GetRobotSpawnList().Length;
			string[] player_names = new string[num_spawns];
			string[] character_names = new string[num_spawns];
			// Each robot spawn gets one player camera and one character camera, in spawn order.
			// Its dialog is also collected so its camera and light actions can be scanned below.
			for(int c = 0; c < num_spawns; ++c)
			{
				player_names[c] = level + "Player " + (c + 1);
				character_names[c] = level + "Character " + (c + 1);
				dialog_list.Add(level_list[i].GetRobotSpawnList()[c].GetDialogData());
			}
			GameObject cameras = Root("Level" + (i + 1) + "Cameras");
			config_list[i] = new MacroManager.LevelConfig();
			config_list[i].m_LevelData = level_list[i];
			// The player and character camera arrays have one entry per spawn, so index c in each
			// list belongs to spawn c.
			config_list[i].m_CameraList = Add<LevelCameraList>(cameras, "m_WideCamera", Cameras(cameras.transform, level + "Wide")[0],
				"m_PlayerCameraList", Cameras(cameras.transform, player_names), "m_CharacterCameraList", Cameras(cameras.transform, character_names),
				"m_CommentaryPlayerCamera", Cameras(cameras.transform, level + "Commentary Player")[0], "m_CommentaryCamera", Cameras(cameras.transform, level + "Commentary")[0]);

			// Commentary dialogs are looked up as Commentary1, Commentary2 and so on. Any level
			// without one is skipped, so an index in commentary_list need not equal a level index.
			DialogData commentary = Resources.Load<DialogData>("Dialogs/Commentary" + (i + 1));
			if(commentary != null)
			{
				commentary_list.Add(commentary);
			}
			foreach(DynamicLightSetting light_setting in level_list[i].GetStartLightSettingList())
			{
				// Light indices count from zero, so the count is the highest index plus one. For
				// example, settings with indices 0 and 3 give 4 lights.
				num_lights = Mathf.Max(num_lights, light_setting.m_Index + 1);
			}
		}
		// Commentary dialogs are added to the scan, so their camera and light actions count as
		// well.
		dialog_list.AddRange(commentary_list);
		// A SortedSet drops camera names repeated across dialogs and keeps them in order. The
		// named cameras are therefore built in name order, whatever order the dialogs came in.
		SortedSet<string> named_camera_set = new SortedSet<string>();
		foreach(DialogData dialog in dialog_list)
		{
			// DialogData's node list is read through reflection.
			foreach(DialogNode node in (DialogNode[])Get(dialog, "m_NodeList"))
			{
				foreach(DialogAction action in node.GetActionList())
				{
					if(action.GetAction() == DialogAction.Action.SetNamedCamera)
					{
						named_camera_set.Add(action.GetNamedCamera());
					}
					else if(action.GetAction() == DialogAction.Action.SetLightColor || action.GetAction() == DialogAction.Action.DefaultLight)
					{
						// Both SetLightColor and DefaultLight carry a light index, so either one
						// can raise the count.
						num_lights = Mathf.Max(num_lights, action.GetLightSetting().m_Index + 1);
					}
				}
			}
		}
		// Each distinct name becomes one camera under a NamedCameras root.
		Camera[] named_camera_list = Cameras(Root("NamedCameras").transform, new List<string>(named_camera_set).ToArray());

		BuildGameUI();
		// The count gathered above sizes the train's light list, so every index a level start or a
		// dialog names has a light.
		TrainManager train_manager = BuildTrain(num_lights);
		CameraManager camera_manager = Add<CameraManager>(Root("CameraManager"), "m_NamedCameraList", named_camera_list);

		GameObject player = Root("PlayerRobot");
		// The player stands at z = 5, turned 180 degrees to face -z, toward the commentary robot
		// placed at z = -5.
		player.transform.position = new Vector3(0.0f, 0.0f, 5.0f);
		player.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		Transform player_head;
		// Passing no Robot makes BuildBody skip the dialog handler, pathing agent and marker. The
		// player's marker is added separately below.
		RobotAnimation player_animation = BuildBody(player, null, null, out player_head);
		SetAll(player_animation, new object[] { "m_Seat", TrainManager.Seat.LeftFront, "m_AlwaysDoAmbient", true });
		// The four gun hand-off clip fields get empty AnimationClips.
		PlayerRobot player_robot = Add<PlayerRobot>(player, "m_RobotAnimation", player_animation, "m_HeadTransform", player_head, "m_MarkerTransform", Node("Marker", player.transform).transform,
			"m_SeatedToOfferGun", new AnimationClip(), "m_OfferGun", new AnimationClip(), "m_TakeGun", new AnimationClip(), "m_AfterTakeGun", new AnimationClip());

		// The gun and the robot are made with Engine.CreatePrefab rather than Root, so they are
		// not in the root list and Build does not activate them.
		RobotGun gun_prefab = Add<RobotGun>(Engine.CreatePrefab("Gun"));
		Set(gun_prefab, "m_Animator", Anim(gun_prefab.gameObject, "Gun"));
		GameObject robot_prefab = Engine.CreatePrefab("Robot");
		Robot robot = robot_prefab.AddComponent<Robot>();
		// The head is discarded with out _, because only the player's head is used.
		BuildBody(robot_prefab, robot, gun_prefab, out _);

		GameObject commentary_robot = Root("CommentaryRobot");
		commentary_robot.transform.position = new Vector3(0.0f, 0.0f, -5.0f);
		CommentaryRobot commentary_component = commentary_robot.AddComponent<CommentaryRobot>();
		BuildBody(commentary_robot, commentary_component, gun_prefab, out _);
		// The commentary robot's own dialog is the first commentary dialog found, or null when no
		// level has one. The whole list goes into m_DialogDataList.
		RobotSpawn commentary_spawn = SetAll(new RobotSpawn(), new object[] { "m_RobotId", "commentary", "m_DialogData", commentary_list.Count > 0 ? commentary_list[0] : null,
			"m_SpawnConditionList", new RobotCondition[0], "m_ExitConditionList", new RobotCondition[0], "m_Profession", "Commentary",
			"m_OverrideName", "Commentary", "m_Seat", TrainManager.Seat.RightBack, "m_AmbientParams", new RobotAnimation.AmbientParams() });
		SetAll(commentary_component, new object[] { "m_SpawnData", commentary_spawn, "m_DialogDataList", commentary_list.ToArray() });

		// A clip for each event AudioEvents is sent, named after it.
		GameObject audio = Root("AudioEvents");
		// Every public instance method declared on AudioEvents becomes an event entry, with a
		// placeholder clip given the method's name. A new method therefore gets its own entry the
		// next time the scene is built.
		Add<AudioEvents>(audio, "m_AudioSource", audio.AddComponent<AudioSource>(), "m_EventClipList", Array.ConvertAll(typeof(AudioEvents).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly),
			_event => new AudioEvents.EventClip { m_Event = _event.Name, m_Clip = new AudioClip { name = _event.Name } }));

		GameObject main_camera = Root("MainCamera");
		main_camera.transform.position = new Vector3(0.0f, 1.6f, 4.0f);
		main_camera.AddComponent<Camera>();
		CameraShake shake = main_camera.AddComponent<CameraShake>();
		shake.MoveHorizontal = new Vector3(0.3f, 0.0f, 0.0f);
		shake.MoveVertical = new Vector3(0.0f, 0.15f, 0.0f);
		// The post effect and screen grid get new materials that carry only a name.
		main_camera.AddComponent<PostEffect>().effect = new Material { name = "PostEffect" };
		main_camera.AddComponent<screenGrid>().mat = new Material { name = "ScreenGrid" };

		// The MacroManager is filled last, once the train, camera manager, player and robot prefab
		// it references all exist.
		SetAll(macro_manager, new object[] { "m_LevelConfigList", config_list, "m_TrainManager", train_manager, "m_CameraManager", camera_manager,
			"m_PlayerRobot", player_robot, "m_RobotPrefab", robot });
	}

	//------------------------------------------------------------------------//
	private static GameUI BuildGameUI()
	{
		GameObject canvas = Root("Canvas", true);
		RectTransform main = Ui("MainUI", canvas.transform);

		RectTransform robot_list = Ui("RobotList", main);
		// Robot list items come from a prefab with its own Text and a Button, and are parented
		// under the Items node.
		Add<RobotListDisplay>(robot_list.gameObject, "m_ItemContainer", Ui("Items", robot_list), "m_ItemPrefab", Item<RobotListItem>("Robot", true));

		RectTransform dialog = Ui("Dialog", main);
		DialogDisplay dialog_display = dialog.gameObject.AddComponent<DialogDisplay>();
		Image profession_icon = Ui("ProfessionIcon", dialog).gameObject.AddComponent<Image>();
		Text profession = Label("Profession", dialog);
		Text robot_name = Label("RobotName", dialog);
		Text time = Label("Time", dialog);
		RectTransform scroll_view = Ui("ScrollView", dialog);
		ScrollRect scroll_rect = scroll_view.gameObject.AddComponent<ScrollRect>();
		// The detector sits on the scroll view and reports to the DialogDisplay that is filled in
		// below.
		Add<DialogScrollDetector>(scroll_view.gameObject, "m_DialogDisplay", dialog_display);
		RectTransform viewport = Ui("Viewport", scroll_view);
		RectTransform content = Ui("Content", viewport);
		RectTransform lines = Ui("Lines", content);
		// Line items go under Lines. The content and viewport are passed as the container's parent
		// and mask transforms.
		DialogScrollContainer scroll_container = Add<DialogScrollContainer>(lines.gameObject, "m_DialogDisplay", dialog_display, "m_ParentTransform", content, "m_MaskTransform", viewport);
		ScrollBarHover scroll_bar = Ui("ScrollBar", dialog).gameObject.AddComponent<ScrollBarHover>();
		RectTransform topics = Ui("Topics", dialog);
		GameObject topic_prefab = UiPrefab("TopicButton");
		Image topic_image = topic_prefab.AddComponent<Image>();
		topic_prefab.AddComponent<Button>();
		// Unlike Item prefabs, the topic button's Text is a child node. The same Text is shared by
		// the DialogFocusPointItem and its HoverButton.
		Text topic_text = Label("Topic", topic_prefab.transform);
		Add<DialogFocusPointItem>(topic_prefab, "m_Text", topic_text, "m_Button", Add<HoverButton>(topic_prefab, "m_Image", topic_image, "m_Text", topic_text));
		// The display's item prefab is the DialogFocusPointItem added to the topic prefab just
		// above.
		FocusPointDisplay focus_point_display = Add<FocusPointDisplay>(topics.gameObject, "m_ItemContainer", Ui("Items", topics), "m_ItemPrefab", topic_prefab.GetComponent<DialogFocusPointItem>());
		SetAll(dialog_display, new object[] { "m_ScrollRect", scroll_rect, "m_ScrollContainer", scroll_container, "m_ScrollBar", scroll_bar,
			"m_TextScrollView", scroll_view, "m_TextContainer", lines, "m_FocusPointDisplay", focus_point_display,
			"m_PlayerTextPrefab", Item<DialogTextItem>("PlayerLine", false), "m_NPCTextPrefab", Item<DialogTextItem>("NPCLine", false),
			"m_OptionPrefab", Item<DialogOptionItem>("Option", true), "m_OptionFocusPointPrefab", Item<DialogOptionItem>("TopicOption", true),
			"m_ProfessionIcon", profession_icon, "m_ProfessionText", profession, "m_RobotNameText", robot_name, "m_TimeText", time });

		RectTransform objectives = Ui("Objectives", main);
		// An objective item prefab is a bare Text.
		Add<ObjectiveDisplay>(objectives.gameObject, "m_ItemContainer", Ui("Items", objectives), "m_ItemPrefab", UiPrefab("Objective").AddComponent<Text>());
		RectTransform notifications = Ui("Notifications", main);
		Text notice = Label("Notice", notifications);
		NotificationDisplay notification_display = Add<NotificationDisplay>(notifications.gameObject, "m_NoticeNode", notice.gameObject, "m_NoticeText", notice);
		Text hint_button = Label("HintButton", main, "Hint");
		hint_button.gameObject.AddComponent<Button>();
		// The pause button's label carries both a PauseMenuButton and a Button.
		Label("PauseButton", main, "Pause").gameObject.AddComponent<PauseMenuButton>().gameObject.AddComponent<Button>();
		MapDisplay map = Ui("Map", main).gameObject.AddComponent<MapDisplay>();

		RectTransform title = Ui("SequenceTitle", canvas.transform);
		SequenceTitle sequence_title = Add<SequenceTitle>(title.gameObject, "m_NumberText", Label("LevelNumber", title), "m_NameText", Label("LevelName", title));
		// The open hint panel is one button: clicking it closes the hint.
		RectTransform hint_panel = Ui("HintPanel", canvas.transform);
		hint_panel.gameObject.AddComponent<Button>();
		HintDisplay hint_display = Add<HintDisplay>(hint_panel.gameObject, "m_Text", Label("Hint", hint_panel));
		RectTransform pause_menu = Ui("PauseMenu", canvas.transform);
		Label("PauseTitle", pause_menu, "Paused");
		// Resume calls MacroManager directly and passes false, which closes the pause menu.
		Label("Resume", pause_menu, "Resume").gameObject.AddComponent<Button>().onClick.AddListener(() => MacroManager.GetInstance().SetPauseMenuActive(false));
		RectTransform blackout = Ui("Blackout", canvas.transform);
		blackout.gameObject.AddComponent<Image>().color = Color.black;
		// The blackout is a black Image with a GridFill on the same node.
		blackout.gameObject.AddComponent<GridFill>();
		UIBorders borders = Ui("Borders", canvas.transform).gameObject.AddComponent<UIBorders>();
		RectTransform debug = Ui("Debug", canvas.transform);
		Text save_slot = Label("SaveSlot", debug);
		DebugDisplay debug_display = Add<DebugDisplay>(debug.gameObject, "m_SaveSlotNode", save_slot.gameObject, "m_SaveSlotText", save_slot);
		// The game scene's DebugSaveSlots gets no m_MainMenuDisplay, unlike the menu's.
		Ui("DebugSaveSlots", canvas.transform).gameObject.AddComponent<DebugSaveSlots>();

		UIData ui_data = ScriptableObject.CreateInstance<UIData>();
		// The font config list is empty, matching TextLabel.FontType, which declares no values.
		Set(ui_data, "m_FontConfigList", new TextLabel.FontConfig[0]);
		// A HintButton is added inline to the hint label, which already has its Button.
		return Add<GameUI>(canvas, "m_DialogDisplay", dialog_display, "m_RobotListDisplay", robot_list.GetComponent<RobotListDisplay>(),
			"m_ObjectiveDisplay", objectives.GetComponent<ObjectiveDisplay>(), "m_MapDisplay", map, "m_NotificationDisplay", notification_display,
			"m_PauseMenu", pause_menu, "m_HintDisplay", hint_display, "m_HintButton", hint_button.gameObject.AddComponent<HintButton>(),
			"m_BlackoutScreen", blackout.gameObject, "m_Borders", borders, "m_MainUIRoot", main, "m_SequenceTitle", sequence_title,
			"m_UIData", ui_data, "m_DebugDisplay", debug_display);
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// The car runs along z with its doors at z = 0; left is +x, as TrackStation places robots
	/// entering on the right at -x. Seats run back to front, three a side, facing the aisle.
	/// </summary>
	private static TrainManager BuildTrain(int _num_lights)
	{
		GameObject train = Root("Train");
		TrainManager train_manager = train.AddComponent<TrainManager>();

		GameObject track = Node("Track", train.transform);
		TrackNode[] tunnel_list = new TrackNode[2];
		TrackStation[] station_list = new TrackStation[2];
		for(int i = 0; i < 2; ++i)
		{
			// Tunnel lengths are 80 + 40i: Tunnel1 is 80 and Tunnel2 is 120.
			tunnel_list[i] = Add<TrackNode>(Engine.CreatePrefab("Tunnel" + (i + 1)), "m_Length", 80.0f + 40.0f * i);
			// Both stations are 120 long with a stopping point of 60, the middle of the station.
			station_list[i] = Add<TrackStation>(Engine.CreatePrefab("Station" + (i + 1)), "m_Length", 120.0f, "m_StoppingPoint", 60.0f);
		}
		Add<TrackGenerator>(track, "m_TunnelPrefabList", tunnel_list, "m_StationPrefabList", station_list);

		TrainDoor[] door_list = new TrainDoor[2];
		Light[] light_list = new Light[_num_lights];
		for(int i = 0; i < 2; ++i)
		{
			// Door i sits at x = 1.5 - 3i, so door 0 is at +1.5 and door 1 at -1.5. Its name uses
			// the Side value cast from i.
			GameObject door = Node("Door" + (TrainManager.Side)i, train.transform, 1.5f - 3.0f * i);
			door_list[i] = Add<TrainDoor>(door, "m_Animator", Anim(door, "Door"));
		}
		for(int i = 0; i < _num_lights; ++i)
		{
			// Lights are spaced 6 apart along z, starting at -3. For example, 3 lights sit at z =
			// -3, 3 and 9.
			light_list[i] = Node("Light" + i, train.transform, 0.0f, 2.5f, 6.0f * i - 3.0f).AddComponent<Light>();
		}

		GameObject pathing = Node("Pathing", train.transform);
		Transform[] intermediate_list = new Transform[(int)TrainManager.Seat.Count];
		Transform[] seat_list = new Transform[(int)TrainManager.Seat.Count];
		Transform[] head_list = new Transform[(int)TrainManager.Seat.Count];
		for(int i = 0; i < seat_list.Length; ++i)
		{
			TrainManager.Seat seat = (TrainManager.Seat)i;
			// Left seats get +1 and right seats -1, so the x positions below mirror each other
			// across the aisle.
			float side = TrainManager.GetSeatSide(seat) == TrainManager.Side.Left ? 1.0f : -1.0f;
			// Row r sits at z = 3r - 4.5, so rows 0, 1 and 2 give -4.5, -1.5 and 1.5.
			float z = 3.0f * TrainManager.GetSeatRowIndex(seat) - 4.5f;
			// The aisle point at x = ±0.3 is the stop between the door path and the seat at ±1.3.
			intermediate_list[i] = Node("Aisle" + seat, pathing.transform, 0.3f * side, 0.0f, z).transform;
			// A yaw of -90 × side turns each seat to face the aisle: a left seat at +x faces -x.
			seat_list[i] = Node("Seat" + seat, pathing.transform, 1.3f * side, 0.0f, z, -90.0f * side).transform;
			// The head target is 1.2 above its seat.
			head_list[i] = Node("Head", seat_list[i], 0.0f, 1.2f, 0.0f).transform;
		}
		// Side 0 enters at x = 1.6, then goes to 0.8; side 1 enters at -1.6, then goes to -0.8.
		// Each path starts just outside its door at ±1.5 and ends inside the car.
		Array intro_list = NestedList(typeof(TrainPathing), "IntroPath", 2, _side => new object[] { "m_NodeList", new Transform[] {
			Node("Entry" + (TrainManager.Side)_side, pathing.transform, 1.6f - 3.2f * _side).transform, Node("Inside" + (TrainManager.Side)_side, pathing.transform, 0.8f - 1.6f * _side).transform } });
		// Seats are grouped in threes by index, and each seat's targets are the heads in the other
		// groups. For example, with six seats, seat 4 is in group 1, so its targets are heads 0, 1
		// and 2.
		Array look_at_list = NestedList(typeof(TrainManager), "SeatLookAtTarget", seat_list.Length, _seat => new object[] { "m_Seat", (TrainManager.Seat)_seat,
			"m_TargetList", Array.FindAll(head_list, _head => Array.IndexOf(head_list, _head) / 3 != _seat / 3) });

		Text environment_text = Node("EnvironmentText", train.transform, 0.0f, 2.2f, 6.0f).AddComponent<Text>();
		// The TrainManager gets the track, doors, lights, text scroller and pathing built above,
		// plus a Movement node and a video player below the floor.
		SetAll(train_manager, new object[] { "m_TrackGenerator", track.GetComponent<TrackGenerator>(),
			"m_TrainMovement", Node("Movement", train.transform).AddComponent<TrainMovement>(), "m_DoorList", door_list,
			"m_BottomVideoPlayer", Node("BottomVideo", train.transform, 0.0f, -1.0f, 0.0f).AddComponent<VideoPlayer>(), "m_LightList", light_list,
			"m_TextScroller", Add<TextScroller>(environment_text.gameObject, "m_Text", environment_text),
			"m_TrainPathing", Add<TrainPathing>(pathing, "m_IntroPathBySide", intro_list, "m_IntermediateBySeat", intermediate_list, "m_DestinationBySeat", seat_list),
			"m_SeatLookAtTargetList", look_at_list });
		return train_manager;
	}

	//------------------------------------------------------------------------//
	/// <summary>
	/// A robot's body under _root: a model (animator and animation, turned by the pathing agent)
	/// with body, head, hip and hand joints; for a Robot also its dialog handler, pathing agent and
	/// marker.
	/// </summary>
	private static RobotAnimation BuildBody(GameObject _root, Robot _robot, RobotGun _gun_prefab, out Transform _head)
	{
		GameObject model = Node("Model", _root.transform);
		GameObject head = Node("Head", model.transform, 0.0f, 1.6f, 0.0f);
		// The head carries a renderer.
		head.AddComponent<Renderer>();
		_head = head.transform;
		// The right hand is kept in a local because the animation's m_RightHand and the robot's
		// m_HandJoint both point to this same transform.
		Transform hand = Node("HandRight", model.transform, -0.3f, 1.0f, 0.2f).transform;
		RobotAnimation.AmbientParams ambient_params = new RobotAnimation.AmbientParams { m_MovementSpeed = 0.5f, m_MovementIntensity = 0.1f, m_BreathSpeed = 1.5f, m_BreathIntensity = 0.01f };
		RobotAnimation animation = Add<RobotAnimation>(model, "m_Robot", _robot, "m_Animator", Anim(model, "Robot"),
			"m_DefaultLookAt", Node("LookAt", model.transform, 0.0f, 1.6f, 2.0f).transform, "m_AmbientParams", ambient_params,
			"m_LeftHand", Node("HandLeft", model.transform, 0.3f, 1.0f, 0.2f).transform, "m_RightHand", hand);
		// With no Robot, as for the player, only the model and its animation are built.
		if(_robot != null)
		{
			SetAll(_robot, new object[] { "m_HeadObject", head, "m_BodyRenderer", Node("Body", model.transform).AddComponent<Renderer>(),
				"m_HipJoint", Node("Hip", model.transform, 0.0f, 0.9f, 0.0f).transform, "m_HandJoint", hand, "m_GunPrefab", _gun_prefab,
				"m_RobotAnimation", animation, "m_DialogHandler", _root.AddComponent<DialogHandler>(),
				"m_PathingAgent", Add<TrainPathingAgent>(_root, "m_Robot", _robot, "m_RobotAnimation", animation, "m_RotationRoot", model.transform),
				"m_MarkerTransform", Node("Marker", _root.transform).transform });
		}
		return animation;
	}

	//------------------------------------------------------------------------//
	private static void BuildTunnel()
	{
		GameObject root = Root("SubwayCar");
		SubwayCar car = root.AddComponent<SubwayCar>();
		// The pooled stations and the filler wall are parked 1000 below the origin.
		Vector3 dump_point = new Vector3(0.0f, -1000.0f, 0.0f);
		for(int i = 0; i < 2; ++i)
		{
			// Wall lengths are 10 + 10i: Wall1 is 10 and Wall2 is 20.
			car.PrefabWalls.Add(Add<WallSection>(Engine.CreatePrefab("Wall" + (i + 1)), "Length", 10.0f + 10.0f * i));
			// Stations are made as inactive scene roots, not prefabs, and are added to the car's
			// pool.
			SubwayCarStation station = Add<SubwayCarStation>(Root("Station" + (i + 1)), "Length", 100.0f, "StopPoint", 50.0f);
			station.transform.position = dump_point;
			car.PoolStations.Add(station);
		}
		car.FillerWall = Add<WallSection>(Root("FillerWall"), "Length", 1.0f);
		car.FillerWall.transform.position = dump_point;
		car.SecsWaitAtStation = 5.0f;
		// The stop curve falls from 1 to 0 by key time 3, and the start curve below rises from 0
		// to 1 over the same span.
		car.CurveStop = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(3.0f, 0.0f));
		car.CurveStart = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(3.0f, 1.0f));
		// Each event gets a new UnityEvent instance.
		car.ArrivedAtStation = new UnityEvent();
		car.StoppedAtStation = new UnityEvent();
		car.ResumedFromStation = new UnityEvent();
	}
}
