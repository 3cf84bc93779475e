/*
 * Gives static, lazily cached access to scene objects and UI components found by name or tag, and
 * drives the game's top-level transitions between menu and play. Each getter looks its target up
 * only while the cached field is null, so a failed lookup is retried on the next access and a
 * found one is reused. NewGame, ResumeGame and ExitGame reset input, save and audio state, then
 * ask SceneManager to close scenes. Play runs as the close callback, so Main and Hud open only
 * after the close batch has finished, and task data is loaded only once both have opened.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : Singleton<GameManager>{

	/// <summary>
	/// These cached references are static, so every caller shares them and they outlive any single
	/// GameManager instance; the getters below fill them on first access.
	/// </summary>
	private static GameObject m_mainSceneRoot;
	private static MapGenerator m_mapGenerator;
	private static SegmentViewManager m_segmentViewManager;
	private static CameraController m_cameraManager;
	private static UIHud m_UIHud;
	private static UICatWindow m_UICatWindow;
	private static UITutorial m_UITutorial;
	private static GameVersionUtility m_gameVersion;

	protected GameManager()
	{
	}

	/// <summary>
	/// Finds the object named "Main" on first access; while no such object exists the field stays
	/// null and every access searches again. The empty private setter discards assignments, so the
	/// value only ever comes from this lookup, and the properties below follow the same pattern.
	/// </summary>
	public static GameObject s_MainSceneRoot
	{
		get 
		{ 
            if (m_mainSceneRoot == null)
            {
                try
                {
                    m_mainSceneRoot = GameObject.Find("Main");
                }
                catch
                {
                    Debug.LogWarning("Main scene root cannot be found. Check that it has actually loaded.");
                    return null;
                }
            }
			return m_mainSceneRoot;
			
		}
		private set {}
	}
	
	public static MapGenerator s_MapGenerator
	{
		get
		{
			if(m_mapGenerator == null)
			{
                try
                {
                    // If the main root is null, GetComponent throws; the catch logs and returns
                    // null without caching, so later calls retry.
                    m_mapGenerator = s_MainSceneRoot.GetComponent<MapGenerator>();
                }
                catch
                {
                    Debug.LogWarning("Map Generator cannot be found. Check that the main scene has loaded correctly");
                    return null;
                }
			}
			return m_mapGenerator;
		}
		private set{}
	}
	
	public static SegmentViewManager s_SegmentViewManager
	{
		get
		{
			if(m_segmentViewManager == null)
			{
                try
                {
                    m_segmentViewManager = s_MainSceneRoot.GetComponent<SegmentViewManager>();
                }
                catch
                {
                    Debug.LogWarning("Segment View Manager cannot be found. Check that the main scene has loaded correctly");
                    return null;
                }
			}
			return m_segmentViewManager;
		}
		private set{}
	}

	public static CameraController s_CameraManager
	{
		get
		{
			if(m_cameraManager == null)
			{
                try
                {
                    // Looked up by tag rather than name; if no object carries the tag, the chained
                    // GetComponent call throws and the catch below returns null.
                    m_cameraManager = GameObject.FindGameObjectWithTag("CameraWrapper").GetComponent<CameraController>();
                }
                catch
                {
                    Debug.LogWarning("Camera Manager cannot be found. Check that the main scene has loaded correctly");
                    return null;
                }
			}
			return m_cameraManager;
		}
		private set {}
	}
	
	public static UIHud s_UIHud
	{
		get
		{
			if(m_UIHud == null)
			{
                try
                {
				    // The HUD components live in the Hud scene, so these lookups succeed only
				    // while that scene is open.
				    m_UIHud = GameObject.Find("UIHud").GetComponent<UIHud>();
                }
                catch
                {
                    Debug.LogWarning("UIHud cannot be found. Check that the Hud scene has loaded correctly");
                    return null;
                }
			}
			return m_UIHud;
		}
		private set{}
	}
	
	public static UICatWindow s_UICatWindow
	{
		get
		{
			if(m_UICatWindow == null)
			{
                try
                {
				    m_UICatWindow = GameObject.Find("UICatWindow").GetComponent<UICatWindow>();
                }
                catch
                {
                    Debug.LogWarning("UICatWindow cannot be found. Check that the Hud scene has loaded correctly");
                    return null;
                }
			}
			return m_UICatWindow;
		}
		private set{}
	}

	public static UITutorial s_UITutorialIInfo
	{
		get
		{
			if(m_UITutorial == null)
			{
                try
                {
				    m_UITutorial = GameObject.Find("UITutorialInfo").GetComponent<UITutorial>();
                }
                catch
                {
                    Debug.LogWarning("UItutorialInfo cannot be found. Check that the Hud scene has loaded correctly");
                    return null;
                }
			}
			return m_UITutorial;
		}
		private set{}
	}

	public static GameVersionUtility Version
	{
		get{
			if(m_gameVersion == null)
			{
				// Unlike the other getters there is no try/catch here, so a missing "Client"
				// object surfaces as an exception to the caller.
				m_gameVersion = GameObject.Find("Client").GetComponent<GameVersionUtility>();
			}
			return m_gameVersion;
		}
		set{}
	}

	/// <summary>
	/// Linear scan of every saved road coordinate; segmentIdentifier.y holds the Z index. For
	/// segment (2, 5) only entries whose identifier is (2, 5) are returned, in save-file order; a
	/// segment with none yields an empty list, never null.
	/// </summary>
	public static List<RoadCoords> GetRoadCoordsInSegment(int segmentX, int segmentZ)
	{
		List<RoadCoords> foundCoords = new List<RoadCoords>();
		foreach (RoadCoords coords in SaveFile.Instance.roadCoordinates) {
			if(coords.segmentIdentifier.x == segmentX)
			{
				if(coords.segmentIdentifier.y == segmentZ)
				{
					foundCoords.Add(coords);
				}
			}
		}
		return foundCoords;
	}
	public static void NewGame() {

		// Clearing contexts also makes MENU current, the default argument of RemoveAllContexts.
		InputManager.RemoveAllContexts();

		// Delete Previous Save File
		SaveFile.Delete ();
		ScoreManager.ResetScores ();

		AudioManager.StopAll (TRANSITION.FADE);

		// Everything but the logging and messaging scenes is closed; Play is passed as the
		// callback so the new game opens only after all those closes have reported back.
		SceneManager.CloseAllScenes (Play, SCENES.DebugLogging, SCENES.Messaging);		
	}
	
	public static void ResumeGame() {

		// Both gameplay scenes still open means the game is underneath the current screen, so
		// closing everything else returns to it without reloading; otherwise the game is rebuilt
		// from the save through Play.
		if (SceneManager.IsSceneOpen (SCENES.Main) && SceneManager.IsSceneOpen (SCENES.Hud)) {
			SceneManager.CloseAllScenes (null, SCENES.Main, SCENES.Hud, SCENES.DebugLogging, SCENES.Messaging);
		} else {

			AudioManager.StopAll (TRANSITION.FADE);

			SceneManager.CloseAllScenes (Play, SCENES.DebugLogging, SCENES.Messaging);
		}
	}
	
	public static void ExitGame(bool gameOver = false) {

		// Both files are written before any scene closes; on game over the freshly written save
		// file is deleted right after.
		SaveFile.Instance.Save ();
		OptionsFile.Instance.Save ();
        
        if (gameOver) {
			// If switch to game over screen delete the save file
			SaveFile.Delete ();
			ScoreManager.ResetScores();
		}
		
		// Clear Input contexts
		InputManager.RemoveAllContexts();
		
		// Close all in-game scenes and open menu scene
		SceneManager.CloseAllScenes(delegate {
			// Runs only after the close batch completes; Messaging was closed with the game scenes
			// and reopens here with Menu, while DebugLogging stays open throughout.
			SceneManager.OpenScene(null, false, SCENES.Menu, SCENES.Messaging);
		}, SCENES.DebugLogging);
	}
	
	private static void Play() {
		
		// Opens Main and Hud behind the loading scene; the delegate runs after both report loaded,
		// so TaskManager gets saved task data only once the gameplay scenes exist.
		SceneManager.OpenScene(delegate {
			// Load tasks from the save file
			TaskManager.Get().LoadSavedTaskInfo(SaveFile.Instance.taskData);
		}, true, SCENES.Main, SCENES.Hud);
	}
}
