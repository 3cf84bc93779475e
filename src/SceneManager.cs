/*
 * Opens and closes Unity scenes additively in batches and runs the batch callback only after each
 * scene's SceneRoot has reported back. Each enum value gets a holder object, and a loaded scene's
 * root is found by the scene's name and reparented under it. Opening and closing each use a
 * two-step handshake: a SceneRoot reports initialised or disabled at once, and loaded or closed
 * when its coroutine ends. A batch is done when both name lists hold the same set. Only one open
 * batch and one close batch run at a time; a request made meanwhile is logged and dropped, not
 * queued.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SceneManager : Singleton<SceneManager> {

	/// <summary>
	/// One per enum value: sceneObject is a permanent container named after the scene, and
	/// sceneRootObject is the loaded scene's root, null while the scene is closed.
	/// </summary>
	[System.Serializable]
	private class SceneHolder
	{
		public SCENES scene;
		public GameObject sceneObject;
		public GameObject sceneRootObject;
		
		public SceneHolder(SCENES _scene, GameObject _sceneObj, GameObject _sceneRoot)
		{
			scene = _scene;
			sceneObject = _sceneObj;
		}
	}

	public SCENES firstScene;

	/// <summary>
	/// Busy flags for the two batch kinds are independent, so an open batch and a close batch can
	/// overlap.
	/// </summary>
	private bool m_openingScenes;
	private bool m_closingScenes;

	private List<SceneHolder> m_sceneHolders = new List<SceneHolder>();

	/// <summary>
	/// Handshake lists hold scene names as reported by SceneRoot; they are replaced with empty
	/// lists when a batch finishes.
	/// </summary>
	private List<string> m_scenesInitialised = new List<string> ();
	private List<string> m_scenesLoaded = new List<string> ();
	/// <summary>
	/// A name is added as soon as its level has loaded, before its SceneRoot reports loaded, and
	/// removed in OnSceneClosed.
	/// </summary>
	private List<string> m_scenesOpen = new List<string> ();
	
	private List<string> m_scenesDisabled = new List<string> ();
	private List<string> m_scenesClosed = new List<string> ();

    protected SceneManager()
    {
    }

	void Start()
	{

		// Holders must exist before any scene opens, since IEOpenScene reparents loaded roots
		// under them.
		foreach (SCENES scene in System.Enum.GetValues(typeof(SCENES))) {
			GameObject sceneObj = new GameObject(scene.ToString().ToUpper());
			sceneObj.transform.parent = transform;
			m_sceneHolders.Add(new SceneHolder(scene, sceneObj, null));
		}

		// Options are loaded and audio and locale set up before the first scene opens, so that
		// scene starts with the saved settings.
		OptionsFile.Instance.Load ();
		OptionsFile o = OptionsFile.Instance;
		AudioManager.SetMasterVolume (o.masterVolume);
		AudioManager.SetBGMVolume (o.bgmVolume);
		AudioManager.SetSFXVolume (o.sfxVolume);
		AudioManager.SetMute (OptionsFile.Instance.mute);

		L10n.Init (o.locale);

		OpenScene (null, false, firstScene, SCENES.DebugLogging);
	}

    public static void OpenScene(UnityAction callback, bool useLoadingScene, params SCENES[] scenes)
    {
        // Only starts the coroutine, so it returns before any scene has opened; use the callback
        // to act afterwards.
        Singleton<SceneManager>.instance.StartCoroutine(Singleton<SceneManager>.instance.IEOpenScene(callback, useLoadingScene, scenes));
    }
    
    public static void CloseScene(UnityAction callback, params SCENES[] scenes)
    {
        Singleton<SceneManager>.instance.StartCoroutine(Singleton<SceneManager>.instance.IECloseScene(callback, scenes));
    }

    public static void CloseAllScenes(UnityAction callback, params SCENES[] exceptions)
    {
		List<SCENES> scenes = new List<SCENES>();
		foreach (SCENES scene in System.Enum.GetValues(typeof(SCENES))) {
			// Example: with exceptions DebugLogging and Messaging, every other enum value is
			// requested, including closed ones, which IECloseScene only warns about.
			if(!exceptions.Any(e => e == scene))
			{
				scenes.Add(scene);
			}
		}

		Singleton<SceneManager>.instance.StartCoroutine(Singleton<SceneManager>.instance.IECloseScene(callback, scenes.ToArray()));
    }

    public static bool IsSceneOpen(SCENES scene)
    {
        foreach (string str in Singleton<SceneManager>.instance.m_scenesOpen)
        {
			if (str == scene.ToString())
            {
                return true;
            }
        }
        return false;
    }

	private IEnumerator IEOpenScene(UnityAction callback, bool useLoadingScene, params SCENES[] scenes)
	{
		if (useLoadingScene) {
			// The loading scene is opened as a batch of its own and awaited, so it is showing and
			// the busy flag is clear again before the requested scenes start.
			yield return StartCoroutine(IEOpenScene(null, false, SCENES.Loading));
		}

        if(m_openingScenes)
        {
            Debug.Log("[SceneManager.cs] Scene Manager is already opening a set of scenes. Please wait until it is done to open more.");
            yield break;
        }
        m_openingScenes = true;


		foreach (SCENES scene in scenes)
        {
            if (IsSceneOpen(scene))
            {
                Debug.LogWarning("[SceneManager.cs] Trying to open " + scene + " while it is already open. Stop it.");
            }
            
            else if(!Application.CanStreamedLevelBeLoaded(scene.ToString()))
            {
                Debug.LogWarning("[SceneManager.cs] Tried to open " + scene + " while it doesn't exist. Stop it.");
            }
            
            else
            {
                Application.LoadLevelAdditive(scene.ToString());
                // LoadLevelAdditive finishes on a later frame; waiting here means the scene's root
                // object exists before the Find below.
                while (Application.isLoadingLevel)
                {
                    yield return null;
                }

                // Relies on the scene's root object carrying the scene's exact name; SceneRoot
                // later reports that same name to the handshake.
                GameObject sceneLoaded = GameObject.Find(scene.ToString());

                foreach (SceneHolder sceneHolder in m_sceneHolders)
                {
					if (sceneHolder.scene == scene)
                    {
						// A root left from an earlier open of this scene is destroyed before the
						// new one takes its place.
						if(sceneHolder.sceneRootObject != null)
						{
							Destroy(sceneHolder.sceneRootObject);
						}

                        sceneLoaded.transform.parent = sceneHolder.sceneObject.transform;
                        sceneHolder.sceneRootObject = sceneLoaded;
                        

                    }
                }

                SceneRoot sceneRoot = sceneLoaded.GetComponent<SceneRoot>();
                if (sceneRoot)
                {
                    Debug.Log("[SceneManager.cs] Scene " + scene.ToString() + " is initialising");
                    // Initialised is reported synchronously inside this call, and loaded only when
                    // the scene's SceneLoad coroutine ends.
                    sceneRoot.OnSceneOpen(OnSceneInitialised, OnSceneLoaded);
                }
                
                else
                {
                    // A scene without SceneRoot never reports, yet it does not block the batch,
                    // since it joins neither list.
                    Debug.LogWarning("WARNING: Scene has been loaded without a SceneRoot script attached to the root object.");
                }
                
                m_scenesOpen.Add(scene.ToString());
            }
        }

        bool allLoaded = false;
        while (!allLoaded)
        {
            // Yields at least one frame even when the sets already match; the set comparison
            // ignores order and duplicates.
            allLoaded = new HashSet<string>(m_scenesInitialised).SetEquals(m_scenesLoaded);
            yield return null;
        }

        m_scenesInitialised = new List<string>();
        m_scenesLoaded = new List<string>();
        Debug.Log("[SceneManager.cs] All Scenes Opened");
        m_openingScenes = false;
		if (useLoadingScene) {
			// CloseScene only starts the close, so the callback below runs while the loading scene
			// is still closing.
			CloseScene (null, SCENES.Loading);
		}
        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator IECloseScene(UnityAction callback, params SCENES[] scenes)
    {
        if (m_closingScenes)
        {
            Debug.Log("[SceneManager.cs] Scene Manager is already closing a set of scenes. Please wait until it is done to close more.");
            yield break;
        }

		// A close of just the loading scene does not set the flag, so it cannot block a close
		// batch requested by the callback that follows it.
		if (scenes.Length != 1 || scenes[0] != SCENES.Loading) {

			m_closingScenes = true;
		}

		foreach (SCENES scene in scenes)
        {
            if (!IsSceneOpen(scene))
            {
                Debug.LogWarning("[SceneManager.cs] Trying to close " + scene + " even though it isn't open. Stop it.");
            }

            else
            {
                foreach (SceneHolder holder in m_sceneHolders)
                {
					if (holder.sceneRootObject != null && holder.scene == scene)
                    {
                        SceneRoot sceneRoot = holder.sceneRootObject.GetComponent<SceneRoot>();
                        // A scene without SceneRoot is never closed here and stays listed as open.
                        if (sceneRoot != null)
                        {
                            sceneRoot.OnSceneClose(OnSceneDisabled, OnSceneClosed);
                        }
                        break;
                    }
                }
            }
        }

        bool allClosed = false;
        while (!allClosed)
        {
            // Same handshake as opening: disabled is reported at once, and closed when the scene's
            // SceneClose coroutine ends.
            allClosed = new HashSet<string>(m_scenesDisabled).SetEquals(m_scenesClosed);
            yield return null;
        }

        m_scenesDisabled = new List<string>();
        m_scenesClosed = new List<string>();
        Debug.Log("[SceneManager.cs] All Scenes Closed.");
        m_closingScenes = false;
        if (callback != null)
        {
            callback();
        }
    }
    
	private void OnSceneInitialised(string sceneName)
	{
		m_scenesInitialised.Add (sceneName);
		Debug.Log("[SceneManager.cs] Scene " + sceneName + " has been initialised.");
	}
	
	private void OnSceneLoaded(string sceneName)
	{
		m_scenesLoaded.Add (sceneName);
		Debug.Log("[SceneManager.cs] Scene " + sceneName + " has been loaded.");
	}

	private void OnSceneDisabled(string sceneName)
	{
		m_scenesDisabled.Add (sceneName);
		Debug.Log("[SceneManager.cs] Scene " + sceneName + " has been set to close.");
	}
	
	private void OnSceneClosed(string sceneName)
	{
		m_scenesClosed.Add (sceneName);

        foreach (SceneHolder holder in m_sceneHolders)
        {
            // Matches by name because SceneRoot reports its root object's name, which equals the
            // scene name; the root is then destroyed and the scene marked closed.
            if (holder.sceneRootObject != null && holder.scene.ToString() == sceneName)
            {
                Destroy(holder.sceneRootObject);
                holder.sceneRootObject = null;
                m_scenesOpen.Remove(holder.scene.ToString());
                break;
            }
        }
        
		Debug.Log("[SceneManager.cs] Scene " + sceneName + " has been closed.");
	}

}
