/*
 * Drives a camera rig (this object) whose child main camera always looks at cameraOffset. The rig
 * follows a target or touch drags, turns between evenly spaced yaw stops, and switches between
 * local and map views by tweening the main camera's local position. Messenger events trigger
 * rotation, view switching, bounds updates and tutorial task flags. iTween completion callbacks
 * clear m_isMoving and commit the new state. After movement, each LateUpdate clamps the rig to the
 * game bounds and tells the segment view manager which map cell the rig is over.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
    /// <summary>
    /// Scales the touch drag translation, together with Time.deltaTime.
    /// </summary>
    [Range(1, 10)]
    public float movementSensitivity;

    /// <summary>
    /// Count of yaw stops; it must be at least 1, because Start reads the first stop.
    /// </summary>
    public float numberOfPoints;

    /// <summary>
    /// Duration in seconds shared by the rotation tweens and the view-switch tweens.
    /// </summary>
    [Range(0, 5)]
    public float rotateTime;
    public iTween.EaseType easeType;

    /// <summary>
    /// Local positions of the main camera in the local and map states; MoveToMapView tweens between
    /// them.
    /// </summary>
    public Vector3 localView;
    public Vector3 mapView;

    /// <summary>
    /// Look-at point for the main camera; its local position eases toward m_cameraOffset each
    /// frame.
    /// </summary>
    public Transform cameraOffset;

    private GameObject m_mainCamera;
    private Transform m_transform;
    private Transform m_mainCameraTransform;
    private Transform m_target;

    private List<Vector3> m_cameraRotations = new List<Vector3>();

    private int m_cameraRotationIndex;

    /// <summary>
    /// Changes only in MapMoveComplete, so it keeps the old state for the whole of a view-switch
    /// tween.
    /// </summary>
    private CAMERA_STATE m_state;

    /// <summary>
    /// Has zero size until GameBoundsChanged runs, and clamping is skipped while it does.
    /// </summary>
    private Bounds m_gameBounds;

    /// <summary>
    /// Set when a rotation or view tween starts and cleared by its completion callback; while set,
    /// new rotations and view switches are ignored.
    /// </summary>
    private bool m_isMoving;
    private Vector3 m_cameraOffset = Vector3.zero;
    /// <summary>
    /// Each send flag is set once its tutorial-enable message arrives; the matching sent flag makes
    /// the completion broadcast happen only once.
    /// </summary>
    private bool m_sendTaskCameraMovement;
    private bool m_sentTaskCameraMovement;
    private bool m_sendTaskCameraRotation;
    private bool m_sentTaskCameraRotation;
    private bool m_sendTaskMapCamera;
    private bool m_sentTaskMapCamera;

    /// <summary>
    /// While non-null, UpdateMovement pulls the rig toward this transform on every frame.
    /// </summary>
    public Transform Target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    /// <summary>
    /// Setting this does not turn the rig; call AlignCameraToIndex to apply it.
    /// </summary>
    public int CameraRotationIndex
    {
        get { return m_cameraRotationIndex; }
        set { m_cameraRotationIndex = value; }
    }
    public CAMERA_STATE State
    {
        get { return m_state; }
    }
    /// <summary>
    /// The task listeners are added only while their flag is unset, because each Enable handler
    /// unsubscribes itself; OnDisable uses the same checks so removals match additions.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener("RotateCameraViewLeft", RotateClockwise);
        Messenger.AddListener("RotateCameraViewRight", RotateAntiClockwise);
        Messenger.AddListener("GameBoundsChanged", GameBoundsChanged);
        if (!m_sendTaskCameraMovement)
            Messenger.AddListener("TaskEMoveCamera", EnableTaskMoveCamera);
        if (!m_sendTaskCameraRotation)
            Messenger.AddListener("TaskERotateCamera", EnableTaskRotateCamera);
        if (!m_sendTaskMapCamera)
            Messenger.AddListener("TaskEMapCamera", EnableTaskMapCamera);
        Messenger.AddListener("CompassClicked", MoveToMapView);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("RotateCameraViewLeft", RotateClockwise);
        Messenger.RemoveListener("RotateCameraViewRight", RotateAntiClockwise);
        Messenger.RemoveListener("GameBoundsChanged", GameBoundsChanged);
        Messenger.RemoveListener("CompassClicked", MoveToMapView);

        if (!m_sendTaskCameraMovement)
        {
            Messenger.RemoveListener("TaskEMoveCamera", EnableTaskMoveCamera);
        }
        if (!m_sendTaskCameraRotation)
        {
            Messenger.RemoveListener("TaskERotateCamera", EnableTaskRotateCamera);
        }
        if (!m_sendTaskMapCamera)
        {
            Messenger.RemoveListener("TaskEMapCamera", EnableTaskMapCamera);
        }
    }
	/// <summary>
	/// Needs a camera tagged MainCamera. The stops must be built before the rig is set to the first
	/// one.
	/// </summary>
	void Start ()
    {
        m_mainCamera = Camera.main.gameObject;
        m_mainCameraTransform = m_mainCamera.transform;
        m_transform = transform;

        SetupRotationPoints();
        m_transform.localRotation = Quaternion.Euler(m_cameraRotations[0]);
	}

    void Update ()
    {
        // Runs every frame, so the camera stays aimed at the look-at point even during tweens.
        m_mainCameraTransform.LookAt(cameraOffset.position);

        // Moves 10% of the remaining distance per frame. Easing from 0 toward -1 gives -0.1, then
        // -0.19, so the speed depends on frame rate.
        cameraOffset.localPosition = Vector3.Lerp(cameraOffset.localPosition, m_cameraOffset, 0.1f);

        UpdateMovement();

        if (InputManager.GetKeyDown(KeyCode.Escape, InputContext.GAME))
        {
            UIHud.OpenOptionsMenu();
        }
    }
    /// <summary>
    /// Runs after Update's movement so the clamp acts on the final position.
    /// </summary>
    void LateUpdate()
    {
        KeepCameraWithinBounds();

        // Floors the position into segment cells; with a segmentSize of 10, x = -3 gives cell -1
        // and x = 25 gives cell 2.
        int xCoord = Mathf.FloorToInt(m_transform.position.x / GameManager.s_MapGenerator.segmentSize);
        int yCoord = Mathf.FloorToInt(m_transform.position.z / GameManager.s_MapGenerator.segmentSize);

        GameManager.s_SegmentViewManager.KeepSegmentsSurrounding(xCoord, yCoord, m_state);
    }

    /// <summary>
    /// Snaps straight to the stored stop, with no tween and no m_isMoving change.
    /// </summary>
    public void AlignCameraToIndex()
    {
        m_transform.localRotation = Quaternion.Euler(m_cameraRotations[CameraRotationIndex]);
    }

    /// <summary>
    /// With useOffset, the look-at point eases one unit along -x in cameraOffset's parent space;
    /// passing a null target stops the follow.
    /// </summary>
    public void SetCameraTarget(Transform target, bool useOffset = false)
    {
        Target = target;

        if (useOffset) {
            m_cameraOffset = new Vector3(-1f, 0f, 0f);
        } else {
            m_cameraOffset = Vector3.zero;
        }
    }
    /// <summary>
    /// yRot = 360 / numberOfPoints * i + 45, so four points give 45, 135, 225 and 315. Calling it
    /// again appends duplicate stops.
    /// </summary>
    void SetupRotationPoints()
    {
        for (int i = 0; i < numberOfPoints; i++)
        {
            float yRot = (360 / numberOfPoints * i) + 45;
            m_cameraRotations.Add(new Vector3(0, yRot, 0));
        }
    }

    void UpdateMovement()
    {
        bool followTarget = false;
        if(Target != null)
        {
            // Eases 10% per frame toward the target's x and z with y forced to 0; a drag on the
            // same frame adds to this.
            m_transform.position = Vector3.Lerp(m_transform.position, new Vector3(Target.position.x, 0, Target.position.z), 0.1f);
            followTarget = true;
        }


        Vector3 movementDir = Vector3.zero;

        // Only the first touch in the Moved phase counts. The drag is ignored over UI unless one
        // of the raycast hits is tagged UIElementIgnoreCheck.
        if (Input.touchCount > 0) {
                // screen is touched

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Vector2 direction = Input.GetTouch(0).deltaPosition;
                bool gestureOn = false;

                Vector2 posOfFinger = Input.GetTouch(0).position;
                UnityEngine.EventSystems.PointerEventData ped = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

                ped.position = posOfFinger;

                var result = new List<UnityEngine.EventSystems.RaycastResult>();

                UnityEngine.EventSystems.EventSystem.current.RaycastAll(ped, result);

                // no UI object was touched
                if (result.Count == 0)
                {
                    gestureOn = true;
                }
                else {
                    foreach (var item in result) {
                        GameObject go = item.gameObject;
                        if (go.tag == "UIElementIgnoreCheck")
                        {
                            gestureOn = true;
                            break;
                        }
                    }
                }

                if(gestureOn)
                {

                    // The option flags flip the screen delta before it becomes a world direction.
                    if(OptionsFile.Instance.invertXAxis)
                    {
                        direction.x *= -1;
                    }
                    if (OptionsFile.Instance.invertZAxis)
                    {
                        direction.y *= -1;
                    }
                    switch(m_state)
                {
                    // Maps the drag onto the rig's right and forward axes, negated so the world
                    // follows the finger, then divides by 5. A delta of (10, 0) becomes -2 along
                    // right.
                    case CAMERA_STATE.LOCAL:

                        movementDir += m_transform.right * -direction.x;
                        movementDir += m_transform.forward * -direction.y;
                        movementDir /= 5;
                        break;
                    // The map view zeroes the rig's rotation, so the screen delta maps straight to
                    // world axes: x is negated, screen y becomes -z, and nothing is divided by 5.
                    case CAMERA_STATE.MAP:
                        movementDir = direction;
                        movementDir.z = -movementDir.y;
                        movementDir.y = 0;
                        movementDir.x = -movementDir.x;
                        break;
                }
                }
            }
        }
        if (movementDir != Vector3.zero)
        {
            // Translates in world space, then clamping happens in LateUpdate.
            m_transform.Translate(movementDir * movementSensitivity * Time.deltaTime, Space.World);

            // The tutorial movement task completes on the first real drag after it is enabled, and
            // only once.
            if(m_sendTaskCameraMovement && !m_sentTaskCameraMovement)
            {
                Messenger<string, bool>.Broadcast("TaskCMoveCamera", "TaskCMoveCamera", true);
                m_sentTaskCameraMovement = true;
            }
        }


    }


    /// <summary>
    /// Moves the index down one and wraps to the last stop. From index 0 with four stops, it goes
    /// to index 3.
    /// </summary>
    void RotateAntiClockwise()
    {
        if (m_isMoving || m_state == CAMERA_STATE.MAP) { return; }

        int nextIndex = 0;

        nextIndex = m_cameraRotationIndex - 1;
        if (nextIndex < 0)
        {
            nextIndex = m_cameraRotations.Count - 1;
        }
        m_cameraRotationIndex = nextIndex;

        m_isMoving = true;

        // Rotates in local Euler space. iTween then calls RotateComplete on this object by name,
        // which clears m_isMoving.
        iTween.RotateTo(gameObject, iTween.Hash("oncomplete", "RotateComplete", "oncompletetarget", gameObject, "easetype", easeType, "islocal", true, "time", rotateTime, "rotation", m_cameraRotations[nextIndex]));
        // The compass gets the tween time and a direction of -1, with no listener required.
        Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", rotateTime, -1, CAMERA_STATE.NONE, MessengerMode.DONT_REQUIRE_LISTENER);
    }
    /// <summary>
    /// Moves the index up one and wraps to 0 past the last stop; it is ignored while moving or in
    /// the map state.
    /// </summary>
    void RotateClockwise()
    {
        if (m_isMoving || m_state == CAMERA_STATE.MAP) { return; }

        int nextIndex = 0;

        nextIndex = m_cameraRotationIndex + 1;
        if (nextIndex >= m_cameraRotations.Count){
            nextIndex = 0;
        }
        m_cameraRotationIndex = nextIndex;

        m_isMoving = true;

        iTween.RotateTo(gameObject, iTween.Hash("oncomplete", "RotateComplete", "oncompletetarget", gameObject, "easetype", easeType, "islocal", true, "time", rotateTime, "rotation", m_cameraRotations[nextIndex]));
        Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", rotateTime, 1, CAMERA_STATE.NONE, MessengerMode.DONT_REQUIRE_LISTENER);
    }
    /// <summary>
    /// Switches views. From local, the camera tweens to mapView and the rig's rotation to zero.
    /// From map, the camera tweens back to localView and the rig to the stored stop.
    /// </summary>
    void MoveToMapView(){
        if (m_isMoving) { return; }

        m_isMoving = true;

        switch (m_state)
        {
            case CAMERA_STATE.LOCAL:
                // oncompleteparams hands the destination state to MapMoveComplete, which commits
                // it only when the move finishes.
                iTween.MoveTo(m_mainCamera, iTween.Hash("oncomplete", "MapMoveComplete", "oncompletetarget", gameObject, "oncompleteparams", CAMERA_STATE.MAP, "easetype", easeType, "islocal", true, "time", rotateTime, "position", mapView));

                // This rotation tween has no callback; the move tween's completion clears
                // m_isMoving for both.
                iTween.RotateTo(gameObject, iTween.Hash("easetype", easeType, "islocal", true, "time", rotateTime, "rotation", Vector3.zero));
                // Completes the map tutorial task once and closes the radial menu.
                if (m_sendTaskMapCamera && !m_sentTaskMapCamera)
                {
                    Messenger<string, bool>.Broadcast("TaskCMapCamera", "TaskCMapCamera", true);
                    Messenger.Broadcast("CloseRadialMenu");
                    m_sentTaskMapCamera = true;
                }
                break;
            case CAMERA_STATE.MAP:
                iTween.MoveTo(m_mainCamera, iTween.Hash("oncomplete", "MapMoveComplete", "oncompletetarget", gameObject, "oncompleteparams", CAMERA_STATE.LOCAL, "easetype", easeType, "islocal", true, "time", rotateTime, "position", localView));

                iTween.RotateTo(gameObject, iTween.Hash("easetype", easeType, "islocal", true, "time", rotateTime, "rotation", m_cameraRotations[m_cameraRotationIndex]));
                // On leaving the map, the compass is told at the start of the tween; on entering
                // it, MapMoveComplete tells it at the end.
                Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", rotateTime, 0, CAMERA_STATE.MAP, MessengerMode.DONT_REQUIRE_LISTENER);
                break;
        }
    }
    
    /// <summary>
    /// Ends a rotation and reports the rotation tutorial task once, if enabled.
    /// </summary>
    void RotateComplete()
    {
        m_isMoving = false;
        if (m_sendTaskCameraRotation && !m_sentTaskCameraRotation)
        {
            Messenger<string, bool>.Broadcast("TaskCRotateCamera", "TaskCRotateCamera", true);
            m_sentTaskCameraRotation = true;
        }
    }
    /// <summary>
    /// Commits the state that was passed through oncompleteparams and unblocks further rotation and
    /// switching.
    /// </summary>
    void MapMoveComplete(CAMERA_STATE state)
    {
        m_state = state;
        m_isMoving = false;
        if (m_state == CAMERA_STATE.MAP)
        {
            Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", rotateTime, 0, CAMERA_STATE.LOCAL, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Clamps only x and z, and does so only once the bounds have a nonzero size.
    /// </summary>
    void KeepCameraWithinBounds()
    {
        if (m_gameBounds.size.magnitude > 0)
        {
            float _xPos = Mathf.Clamp(m_transform.position.x, m_gameBounds.min.x, m_gameBounds.max.x);
            float _zPos = Mathf.Clamp(m_transform.position.z, m_gameBounds.min.z, m_gameBounds.max.z);

            m_transform.position = new Vector3(_xPos, m_transform.position.y, _zPos);
        }
    }
    void GameBoundsChanged()
    {
        // Gives 2 × TiersUnlocked segments. For example, 1 tier gives 2 segments and 3 tiers give
        // 6.
        int numberOfSegments = ((SaveFile.Instance.TiersUnlocked - 1) * 2) + 2;
        // For example, 2 tiers and a segmentSize of 10 give 4 × 10 × 1.5 = 60. Centred at (5, 0,
        // 5), x then spans -25 to 35.
        float newSize = numberOfSegments * GameManager.s_MapGenerator.segmentSize *1.5f;
        Vector3 _center = new Vector3(GameManager.s_MapGenerator.segmentSize / 2f, 0, GameManager.s_MapGenerator.segmentSize / 2f);
        Vector3 _size = new Vector3(newSize, 100, newSize);
        m_gameBounds = new Bounds(_center, _size);


        Debug.Log("Bounds changed");
    }

    /// <summary>
    /// Handles only the first message: the flag is set and the listener removed, so OnDisable skips
    /// its removal.
    /// </summary>
    void EnableTaskMoveCamera()
    {
        m_sendTaskCameraMovement = true;
        Messenger.RemoveListener("TaskEMoveCamera", EnableTaskMoveCamera);
    }
    void EnableTaskRotateCamera()
    {
        m_sendTaskCameraRotation = true;
        Messenger.RemoveListener("TaskERotateCamera", EnableTaskRotateCamera);
    }
    void EnableTaskMapCamera()
    {
        m_sendTaskMapCamera = true;
        Messenger.RemoveListener("TaskEMapCamera", EnableTaskMapCamera);
    }
}
