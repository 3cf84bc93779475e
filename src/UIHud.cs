/*
 * Drives the in-game HUD by reacting to Messenger events for the radial menu, compass, autosave
 * icon and locale changes. OnEnable subscribes to these events and OnDisable unsubscribes from
 * them, so listeners only run while the HUD is active. Update spins the autosave icon while it is
 * visible and points the compass from the camera's yaw on every frame. The HUD builds at most one
 * radial menu at a time and can close the windows listed in windowsToManage before a new menu
 * opens. It also routes button presses to camera broadcasts, but only while the input context is
 * GAME.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIHud : UICore
{
    //-------public
    [Tooltip("Reference to the prefab for the radial menu")]
    public GameObject radialMenu;

    [Tooltip("Added to the hud position")]
    public Vector2 radialMenuLocOffset;

    [Tooltip("Reference to the prefab for the compass")]
    public GameObject compass;

    [Tooltip("How fast the compass rotates when it is triggered")]
    public float compassSpeed;

    [Tooltip("Reference to the prefab for the rotate arror button left")]
    public GameObject rotateButtonLeft;

    [Tooltip("Reference to the prefab for the rotate arror button right")]
    public GameObject rotateButtonRight;

    [Tooltip("Reference to the Notifications component in the Notifications window")]
    public UINotifications notificationComponent;

    [Tooltip("AutoSave icon")]
    public GameObject autoSaveIcon;

    [Tooltip("Back button on the Hud")]
    public GameObject backButton;

    //-------Private
    private Canvas m_CanvasObject;
    private GameObject m_RadialMenu;
    private GameObject m_StatMenu;
    private RectTransform m_compassTransform;
    public int m_compassState;
    public int m_prevCameraState;
    public List<windowItem> windowsToManage = new List<windowItem>();


    /* ********************************************
     * Unity Functions
     * ********************************************
     */
    void OnEnable()
    {
        // The canvas has to be cached before any OpenRadialMenu event arrives, because new radial
        // menus are parented to it.
        m_CanvasObject = GetComponentInChildren<Canvas>();
        Messenger<CatComponentCallback>.AddListener("OpenRadialMenu", OpenRadialMenu);
        Messenger.AddListener("CloseRadialMenu", CloseRadialMenu);
        Messenger<float, int, CAMERA_STATE>.AddListener("RotateCompass", RotateCompass);
        Messenger.AddListener("ShowAutoSaveIcon", ShowAutoSaveIcon);
        Messenger.AddListener("HideAutoSaveIcon", HideAutoSaveIcon);

        Messenger.AddListener("LocaleChanged", LoadMenuText);

        // The RectTransform has to be read before LoadCompassPos, which writes its rotation.
        m_compassTransform = compass.GetComponent<RectTransform>();

        LoadCompassPos();
        LoadMenuText();
    }

    void OnDisable()
    {
        Messenger<CatComponentCallback>.RemoveListener("OpenRadialMenu", OpenRadialMenu);
        Messenger.RemoveListener("CloseRadialMenu", CloseRadialMenu);
        Messenger<float, int, CAMERA_STATE>.RemoveListener("RotateCompass", RotateCompass);
        Messenger.RemoveListener("ShowAutoSaveIcon", ShowAutoSaveIcon);
        Messenger.RemoveListener("HideAutoSaveIcon", HideAutoSaveIcon);

        Messenger.RemoveListener("LocaleChanged", LoadMenuText);
    }

    void Update()
    {
        // The icon turns toward a target 90° behind its current angle, covering a deltaTime share
        // of that gap each frame. At 60 fps that is about 0.0167 × 90 ≈ 1.5° per frame, so it
        // spins steadily at roughly 90° per second.
        if (autoSaveIcon.activeSelf)
        {
            Vector3 eulerRot = autoSaveIcon.transform.rotation.eulerAngles;
            eulerRot.z -= 90f; // change this value to rotate faster/slower
            autoSaveIcon.transform.rotation = Quaternion.Lerp(autoSaveIcon.transform.rotation, Quaternion.Euler(eulerRot), Time.deltaTime);
        }

        // The rotation is rebuilt from the camera's yaw every frame. For example, a yaw of 90°
        // gives a compass z of 135°.
        compass.transform.localRotation = Quaternion.Euler(0f, 0f, GameManager.s_CameraManager.transform.eulerAngles.y + 45f);
    }

    /* ********************************************
     * Compass
     * ********************************************
     */
    private void RotateCompass(float speed, int rotateState, CAMERA_STATE viewState)
    {
        // Only the running quarter-turn count is kept, and SaveCompassState reads it back. The
        // speed and view state arguments are not used here.
        m_compassState += rotateState;
    }

    private void LoadCompassPos()
    {
        // Each saved step stands for 90°, so a state of 3 gives an initial z rotation of 270°.
        m_compassState = SaveFile.Instance.compassState;
        m_compassTransform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, m_compassState * 90));
    }

    private void ShowAutoSaveIcon()
    {
        autoSaveIcon.SetActive(true);
    }

    private void HideAutoSaveIcon()
    {
        autoSaveIcon.SetActive(false);
    }

    public int SaveCompassState()
    {
        return m_compassState;
    }
    /* ********************************************
     * Opening and closing things
     * ********************************************
     */
    public static void OpenOptionsMenu()
    {
        // Opening the options scene pauses the game by setting timeScale to 0. Closing it only
        // resumes at 1 when the tutorial info window is not open, so the pause holds while that
        // window is up.
        if (!SceneManager.IsSceneOpen(SCENES.Options))
        {
            SceneManager.OpenScene(null, false, SCENES.Options);
            Time.timeScale = 0f;
        }
        else
        {
            SceneManager.CloseScene(null, SCENES.Options);
            if (!GameManager.s_UITutorialIInfo.IsOpen())
                Time.timeScale = 1f;
        }
    }

    public void ButtonOpenOptionsMenu()
    {
        // Lets inspector-wired buttons, which need an instance method, reach the static toggle.
        OpenOptionsMenu();
    }

    /* ********************************************
     * Controlling radial menu
     * ********************************************
     */
    //Uses script to control RadialMenu
    public void OpenRadialMenu(CatComponentCallback catComponent)
    {
        // An existing menu is always destroyed and replaced. If it belonged to a different cat,
        // the cat window is closed as well.
        if (m_RadialMenu != null)
        {
            var otherCatComponent = m_RadialMenu.GetComponent<UIRadialMenu>().GetCatComponent();
            if (otherCatComponent != catComponent)
            {
                if (GameManager.s_UICatWindow.Open)
                {
                    GameManager.s_UICatWindow.CloseCatWindow();
                }
            }

            Destroy(m_RadialMenu);
        }
        else
        {
            // When there is no menu, managed windows stay open only if the cat window is already
            // open on the cat the camera is targeting.
            if (GameManager.s_UICatWindow.Open)
            {
                if (GameManager.s_CameraManager.Target == null || GameManager.s_CameraManager.Target.gameObject != catComponent.gameObject)
                {
                    CloseAllManagedWindows();
                }
            }
            else
            {
                CloseAllManagedWindows();
            }
        }

        // The menu is parented with worldPositionStays false, so it keeps the prefab's local
        // layout inside the canvas.
        m_RadialMenu = Instantiate(radialMenu) as GameObject;
        m_RadialMenu.transform.SetParent(m_CanvasObject.transform, false);

        m_RadialMenu.GetComponent<UIRadialMenu>().InitRadialMenu(this, catComponent);
    }

    public void RotateCameraViewLeft()
    {
		// Camera controls are ignored unless the input context is GAME, for example while the
		// logging console has focus.
		if (InputManager.GetCurrentContext() != InputContext.GAME)
		{
			return;
		}
		Messenger.Broadcast("RotateCameraViewLeft");
    }

    public void RotateCameraViewRight()
    {
		if (InputManager.GetCurrentContext() != InputContext.GAME)
		{
			return;
		}
		Messenger.Broadcast("RotateCameraViewRight");
    }

    public void OpenCloseTopDownView()
    {
		if (InputManager.GetCurrentContext() != InputContext.GAME)
		{
			return;
		}
		Messenger.Broadcast("CompassClicked");
    }

    public void CloseRadialMenu()
    {
        if (m_RadialMenu != null)
        {
            Destroy(m_RadialMenu);
            m_RadialMenu = null;
        }
    }

    /// <summary>
    /// The requested window is always sent OpenWindow, and every other window that is active is
    /// sent OpenWindow too. This closes the others when OpenWindow toggles, as
    /// UINotifications.OpenWindow does.
    /// </summary>
    public void OpenManagedWindow(int window)
    {
        foreach (windowItem item in windowsToManage)
        {
            if ((int)item.type == window)
            {
                item.component.OpenWindow();
            }
            else
            {
                if (item.window.activeSelf)
                {
                    item.component.OpenWindow();
                }
            }
        }
    }

    /// <summary>
    /// An open window is closed by calling OpenWindow on it, which relies on that call toggling it
    /// shut. The default of -1 matches no window type, so every active window is sent the call.
    /// </summary>
    public void CloseAllManagedWindows(int excludedWindow = -1)
    {
        foreach (windowItem item in windowsToManage)
        {
            if ((int)item.type != excludedWindow)
            {
                if (item.window.activeSelf)
                {
                    item.component.OpenWindow();
                }
            }
        }
    }

    void LoadMenuText()
    {
        // Runs on enable and on every LocaleChanged event, so the back button follows the current
        // language.
        backButton.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "BackButton");
    }
}
