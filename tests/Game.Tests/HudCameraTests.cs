/*
 * Tests the HUD's camera buttons, two camera rigs and the segments shown around the rig. BuildCity
 * wires Main with a 10-unit MapGenerator and a SegmentViewManager, and records each
 * SegmentBecameVisible message into m_visible. It also adds a tagged rig and main camera, driven
 * by either CameraController or the orbiting CameraManager. Tests act through HUD methods,
 * Messenger broadcasts, fake touches and stepped frames, then read the yaw, positions, states and
 * counted messages.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>UIHud, CameraController, CameraManager and the segments the camera keeps.</summary>
public class HudCameraTests
{
	CameraController m_rig;
	CameraManager m_orbit;
	GameObject m_camera;
	UIHud m_hud;
	/// <summary>
	/// Holds the distinct (x, z) of each SegmentBecameVisible message; tests clear it between
	/// checks.
	/// </summary>
	readonly HashSet<Vector2> m_visible = new HashSet<Vector2>();

	public HudCameraTests()
	{
		TestWorld.Reset();
		L10n.Init("en");
	}

	/// <summary>The client, the event system, the main root with the map and segment view, and the camera
	/// rig (CameraController, or CameraManager when orbit) with its main camera, as the Main scene holds them.</summary>
	void BuildCity(bool orbit = false)
	{
		new GameObject("Client").AddComponent<GameVersionUtility>();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		GameObject main = Wire.Inactive("Main");
		main.AddComponent<MapGenerator>().segmentSize = 10;
		main.AddComponent<SegmentViewManager>();
		main.SetActive(true);
		Messenger<int, int>.AddListener("SegmentBecameVisible", (x, z) => m_visible.Add(new Vector2(x, z)));

		GameObject rig = Wire.Inactive("CameraWrapper");
		rig.tag = "CameraWrapper";
		m_camera = Wire.Child(rig, "Main Camera");
		m_camera.tag = "MainCamera";
		m_camera.AddComponent<Camera>();
		if (orbit)
		{
			// With 4 points and two stops per turn, the orbit rig has 8 stops. A radius of 10 and
			// a height of 5 put the camera at (10, 5, 0) at stop 0.
			m_orbit = rig.AddComponent<CameraManager>();
			m_orbit.movementSensitivity = 2f;
			m_orbit.localViewRadius = 10f;
			m_orbit.localViewHeight = 5f;
			m_orbit.numberOfPoints = 4f;
			m_orbit.orbitSpeed = 20f;
			m_orbit.mapViewHeight = 40f;
			m_orbit.zoomSpeed = 40f;
			m_orbit.cameraFollowOffset = new Vector2(2f, 3f);
		}
		else
		{
			m_rig = rig.AddComponent<CameraController>();
			m_rig.movementSensitivity = 2f;
			// 4 points make 90 degree stops. A 0.5 s linear turn lasts 25 frames of 0.02 s, so the
			// 30 steps the tests wait cover one turn.
			m_rig.numberOfPoints = 4f;
			m_rig.rotateTime = 0.5f;
			m_rig.easeType = iTween.EaseType.linear;
			m_rig.localView = new Vector3(0f, 6f, -6f);
			m_rig.mapView = new Vector3(0f, 40f, 0f);
			m_rig.cameraOffset = Wire.Child(rig, "Offset").transform;
			m_camera.transform.localPosition = m_rig.localView;
		}
		rig.SetActive(true);
	}

	void BuildHud()
	{
		GameObject hud = Wire.Inactive("UIHud");
		m_hud = hud.AddComponent<UIHud>();
		Wire.Child<Canvas>(hud, "Canvas");
		m_hud.compass = Wire.Child<RectTransform>(hud, "Compass").gameObject;
		m_hud.autoSaveIcon = Wire.Child(hud, "AutoSaveIcon", false);
		m_hud.backButton = Wire.Child<Text>(hud, "BackButton").gameObject;
		hud.SetActive(true);
	}

	static void AssertAngle(float expected, float actual)
	{
		// Wraps the difference into [-180, 180) before comparing: expected 0 and actual 359.8 give
		// (359.8 + 540) % 360 - 180 = -0.2, which passes.
		float off = ((actual - expected) % 360f + 540f) % 360f - 180f;
		Assert.True(Mathf.Abs(off) < 0.5f, actual + " is not " + expected);
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, actual + " is not " + expected);
	}

	float Yaw() { return m_rig.transform.eulerAngles.y; }

	static Touch Drag(float x, float y)
	{
		return new Touch { phase = TouchPhase.Moved, position = new Vector2(100f, 100f), deltaPosition = new Vector2(x, y) };
	}

	[Fact]
	public void HudButtonsTurnTheRigAndTheCompassAndSwitchToTheMapAndBack()
	{
		// Compass state 2 starts the rig at a yaw of 45 degrees; a left turn adds 90, giving 135
		// and state 3.
		SaveFile.Instance.compassState = 2;
		BuildCity();
		BuildHud();
		int mapTask = 0;
		Messenger<string, bool>.AddListener("TaskCMapCamera", (name, complete) => mapTask++);
		// TaskEMapCamera is broadcast first; TaskCMapCamera is then expected once, when the map
		// view is reached.
		Messenger.Broadcast("TaskEMapCamera");
		EngineHost.Step();
		AssertAngle(45f, Yaw());

		m_hud.RotateCameraViewLeft();
		TestWorld.Step(30);
		AssertAngle(135f, Yaw());
		Assert.Equal(3, m_hud.SaveCompassState());
		AssertAngle(180f, m_hud.compass.transform.localRotation.eulerAngles.z);

		m_hud.OpenCloseTopDownView();
		// One frame in, the rig is still LOCAL; it reports MAP only once the move has finished.
		EngineHost.Step();
		Assert.Equal(CAMERA_STATE.LOCAL, m_rig.State);
		TestWorld.Step(30);
		Assert.Equal(CAMERA_STATE.MAP, m_rig.State);
		Assert.Equal(1, mapTask);
		AssertAngle(0f, Yaw());
		AssertNear(m_rig.mapView, m_camera.transform.localPosition);

		// Turns are ignored in the map view, which faces yaw 0. Returning restores the local yaw
		// of 135 and compass state 3.
		m_hud.RotateCameraViewLeft();
		TestWorld.Step(30);
		AssertAngle(0f, Yaw());

		m_hud.OpenCloseTopDownView();
		TestWorld.Step(30);
		Assert.Equal(CAMERA_STATE.LOCAL, m_rig.State);
		AssertAngle(135f, Yaw());
		AssertNear(m_rig.localView, m_camera.transform.localPosition);
		Assert.Equal(3, m_hud.SaveCompassState());
	}

	[Fact]
	public void CameraButtonsAreIgnoredWhileAnotherInputContextHoldsInput()
	{
		BuildHud();
		int sent = 0;
		Messenger.AddListener("RotateCameraViewLeft", () => sent++);
		Messenger.AddListener("RotateCameraViewRight", () => sent++);
		Messenger.AddListener("CompassClicked", () => sent++);

		// With LOGGING on top, the three buttons send nothing; once it is removed, each sends one
		// message. No rig is built, so only the counters listen.
		InputManager.AddInputContext(InputContext.LOGGING);
		m_hud.RotateCameraViewLeft();
		m_hud.RotateCameraViewRight();
		m_hud.OpenCloseTopDownView();
		Assert.Equal(0, sent);

		InputManager.RemoveInputContext(InputContext.LOGGING);
		m_hud.RotateCameraViewLeft();
		m_hud.RotateCameraViewRight();
		m_hud.OpenCloseTopDownView();
		Assert.Equal(3, sent);
	}

	[Fact]
	public void TurningRightWrapsToTheLastStopIgnoresClicksMidTurnAndReportsTheTaskOnce()
	{
		BuildCity();
		BuildHud();
		int done = 0;
		Messenger<string, bool>.AddListener("TaskCRotateCamera", (name, complete) => done++);
		Messenger.Broadcast("TaskERotateCamera");
		EngineHost.Step();

		m_hud.RotateCameraViewRight();
		// The second press comes five frames into the first turn and is ignored, so the yaw moves
		// one stop: 45 - 90 = -45, read as 315, with compass state -1.
		TestWorld.Step(5);
		m_hud.RotateCameraViewRight();
		TestWorld.Step(30);
		AssertAngle(315f, Yaw());
		Assert.Equal(-1, m_hud.SaveCompassState());
		Assert.Equal(1, done);

		// Another right turn goes on to 225, but the task is still reported only once.
		m_hud.RotateCameraViewRight();
		TestWorld.Step(30);
		AssertAngle(225f, Yaw());
		Assert.Equal(1, done);
	}

	[Fact]
	public void TheRigFollowsItsTargetOnTheGroundAndTheOffsetShiftsTheAim()
	{
		BuildCity();
		Transform cat = new GameObject("Cat").transform;
		cat.position = new Vector3(12f, 3f, -4f);
		// The rig settles on the ground at y 0 under the target, and after following with true the
		// offset child sits at (-1, 0, 0).
		m_rig.SetCameraTarget(cat, true);
		TestWorld.Step(150);
		AssertNear(new Vector3(12f, 0f, -4f), m_rig.transform.position);
		AssertNear(new Vector3(-1f, 0f, 0f), m_rig.cameraOffset.localPosition);

		// Clearing the target leaves the rig where it stopped, even when the old target moves, and
		// returns the offset to zero.
		m_rig.SetCameraTarget(null);
		cat.position = Vector3.zero;
		TestWorld.Step(150);
		AssertNear(new Vector3(12f, 0f, -4f), m_rig.transform.position);
		AssertNear(Vector3.zero, m_rig.cameraOffset.localPosition);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DraggingPansTheRigAgainstTheFingerAlongItsFacingAndInvertFlipsIt(bool invert)
	{
		BuildCity();
		int moved = 0;
		Messenger<string, bool>.AddListener("TaskCMoveCamera", (name, complete) => moved++);
		Messenger.Broadcast("TaskEMoveCamera");
		OptionsFile.Instance.invertXAxis = invert;
		EngineHost.Step();
		Vector3 right = m_rig.transform.right;
		Vector3 forward = m_rig.transform.forward;

		// The touch is cleared after two frames, so exactly two frames of movement are measured.
		EngineHost.SetTouches(Drag(50f, 0f));
		TestWorld.Step(2);
		EngineHost.SetTouches();
		Vector3 moved3 = m_rig.transform.position;
		// 50 px / 5 * sensitivity 2 * 0.02 s = 0.4 a frame, along the rig's own right axis.
		Assert.Equal(invert ? 0.8f : -0.8f, Vector3.Dot(moved3, right), 3);
		Assert.Equal(0f, Vector3.Dot(moved3, forward), 3);
		Assert.Equal(1, moved);
	}

	[Fact]
	public void TheRigIsKeptInTheUnlockedAreaAndTheSegmentsAroundItAreShown()
	{
		BuildCity();
		m_rig.transform.position = new Vector3(100f, 0f, -95f);
		EngineHost.Step();
		// No bounds before the first GameBoundsChanged; segments 5 wide and 3 deep round (10, -10).
		AssertNear(new Vector3(100f, 0f, -95f), m_rig.transform.position);
		Assert.Equal(15, m_visible.Count);
		Assert.Contains(new Vector2(8f, -11f), m_visible);
		Assert.Contains(new Vector2(12f, -9f), m_visible);

		m_visible.Clear();
		Messenger.Broadcast("GameBoundsChanged");
		EngineHost.Step();
		// One tier: a box 2 * 10 * 1.5 = 30 wide round the first segment's centre (5, 5).
		AssertNear(new Vector3(20f, 0f, -10f), m_rig.transform.position);
		Assert.Equal(15, m_visible.Count);
		// Clamped to the box corner at x 20, z -10, the rig sits in segment (2, -1), so the shown
		// segments run from x 0 to 4 and z -2 to 0.
		Assert.Contains(new Vector2(0f, -2f), m_visible);
		Assert.Contains(new Vector2(4f, 0f), m_visible);
	}

	[Fact]
	public void EscapeOpensTheOptionsPausedAndClosingResumesUnlessTheTutorialIsOpen()
	{
		BuildCity();
		BuildHud();
		TutorialTests.BuildTutorial();
		// SceneManager goes on the Client that BuildCity made, with only Options registered, and
		// gets its two start frames before Escape.
		GameObject.Find("Client").AddComponent<SceneManager>();
		EngineHost.RegisterScene("Options", () => new GameObject("Options").AddComponent<SceneRoot>());
		TestWorld.Step(2);

		EngineHost.KeyDown(KeyCode.Escape);
		TestWorld.Step(4);
		EngineHost.KeyUp(KeyCode.Escape);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Options));
		Assert.Equal(0f, Time.timeScale);
		m_hud.ButtonOpenOptionsMenu();
		TestWorld.Step(4);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Options));
		Assert.Equal(1f, Time.timeScale);

		// With the tutorial info open, two presses leave Options closed and time still stopped.
		Messenger<TUT_INFO_STATE>.Broadcast("OpenTutorialInfo", TUT_INFO_STATE.NEW_GAME);
		m_hud.ButtonOpenOptionsMenu();
		TestWorld.Step(4);
		m_hud.ButtonOpenOptionsMenu();
		TestWorld.Step(4);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Options));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void TheAutoSaverShowsTheSpinningIconWhileItSavesAndHidesItAfter()
	{
		BuildCity();
		BuildHud();
		GameObject.Find("Main").AddComponent<AutoSaver>().saveIntervalSeconds = 15;
		// Sixteen one-second frames pass the 15 s interval; one more 0.1 s frame then finds the
		// icon shown and turned.
		TestWorld.Step(16, 1f);
		TestWorld.Step(1, 0.1f);
		Assert.True(m_hud.autoSaveIcon.activeSelf);
		Assert.NotEqual(0f, m_hud.autoSaveIcon.transform.rotation.eulerAngles.z, 1);

		TestWorld.Step(4, 1f);
		Assert.False(m_hud.autoSaveIcon.activeSelf);
	}

	[Fact]
	public void OpeningAManagedWindowClosesTheOpenOnesAndCloseAllSparesTheExcludedOne()
	{
		BuildHud();
		UICore[] windows = new UICore[3];
		foreach (windowEnum type in new[] { windowEnum.TASK, windowEnum.NOTIFICATION, windowEnum.CATS })
		{
			GameObject window = Wire.Child(m_hud.gameObject, type.ToString(), false);
			// The array is indexed by each enum value, so TASK, NOTIFICATION and CATS must map to
			// 0, 1 and 2 in some order.
			windows[(int)type] = window.AddComponent<UICore>();
			m_hud.windowsToManage.Add(new windowItem { type = type, window = window, component = windows[(int)type] });
		}
		System.Func<string> open = () => string.Join(",", System.Array.FindAll(windows, w => w.gameObject.activeSelf)
			.Select(w => w.name));

		m_hud.OpenManagedWindow((int)windowEnum.NOTIFICATION);
		Assert.Equal("NOTIFICATION", open());
		m_hud.OpenManagedWindow((int)windowEnum.TASK);
		Assert.Equal("TASK", open());
		m_hud.OpenManagedWindow((int)windowEnum.TASK);
		Assert.Equal("", open());

		windows[(int)windowEnum.TASK].OpenWindow();
		windows[(int)windowEnum.CATS].OpenWindow();
		// CloseAllManagedWindows leaves the window with the given index open and closes the rest.
		m_hud.CloseAllManagedWindows((int)windowEnum.TASK);
		Assert.Equal("TASK", open());
	}

	[Fact]
	public void OrbitRigMovesTwoStopsPerTurnAndEntersTheMapAsTheZoomStarts()
	{
		BuildCity(true);
		List<int> compass = new List<int>();
		// Records the turn argument of each RotateCompass message; three arrive, 1, then 0 and 0.
		Messenger<float, int, CAMERA_STATE>.AddListener("RotateCompass", (speed, turn, view) => compass.Add(turn));
		EngineHost.Step();
		AssertNear(new Vector3(10f, 5f, 0f), m_camera.transform.localPosition);

		// Left turns clockwise: from stop 0 of 8 back two to stop 6, at 270 degrees.
		Messenger.Broadcast("RotateCameraViewLeft");
		TestWorld.Step(60);
		Assert.Equal(6, m_orbit.CameraPositionIndex);
		AssertNear(new Vector3(0f, 5f, -10f), m_camera.transform.localPosition);

		Messenger.Broadcast("CompassClicked");
		EngineHost.Step();
		Assert.Equal(CAMERA_STATE.MAP, m_orbit.GetState());
		// A right turn in the map view keeps the stop index at 6.
		Messenger.Broadcast("RotateCameraViewRight");
		TestWorld.Step(100);
		Assert.Equal(6, m_orbit.CameraPositionIndex);
		AssertNear(new Vector3(0.5f, 40f, -0.5f), m_camera.transform.localPosition);

		Messenger.Broadcast("CompassClicked");
		TestWorld.Step(100);
		Assert.Equal(CAMERA_STATE.LOCAL, m_orbit.GetState());
		AssertNear(new Vector3(0f, 5f, -10f), m_camera.transform.localPosition);
		Assert.Equal(new[] { 1, 0, 0 }, compass);
	}

	[Fact]
	public void OrbitRigFollowsItsTargetWithTheOffsetAndPansOnlyWithoutOne()
	{
		BuildCity(true);
		EngineHost.Step();
		Transform cat = new GameObject("Cat").transform;
		cat.position = new Vector3(4f, 1f, 6f);
		m_orbit.SetCameraTarget(cat, true);
		// The touch is never cleared: it is ignored while a target is followed and pans the rig as
		// soon as the target is dropped.
		EngineHost.SetTouches(Drag(50f, 50f));
		TestWorld.Step(150);
		// Target (4, 1, 6) plus the follow offset of 2 on x and 3 on z, dropped to the ground,
		// gives (6, 0, 9).
		AssertNear(new Vector3(6f, 0f, 9f), m_orbit.transform.position);
		Assert.Same(cat.gameObject, m_orbit.GetCameraTarget());

		m_orbit.SetCameraTarget(null);
		TestWorld.Step(2);
		Assert.True(Vector3.Distance(new Vector3(6f, 0f, 9f), m_orbit.transform.position) > 0.1f);
		Assert.Null(m_orbit.GetCameraTarget());
	}
}
