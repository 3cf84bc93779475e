using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Moves this pivot transform. The main camera is placed by localPosition and is turned to face the
/// pivot every frame.
/// </summary>
public class CameraManager : MonoBehaviour 
{
	//inspector values
	[Range(1.0f, 10.0f)]
	public float movementSensitivity; //mouse pixels to world pixels multiplier
	public float localViewRadius; //the measurement of the camera distance from center in the local view mode
	public float localViewHeight; //the height of the camera in local view mode
	public float numberOfPoints; //the number of camera points (local mode only) (2 * numberOfPoints )
	[Range(1.0f, 10.0f)]
	public float orbitSpeed; //the speed of camera movement in local mode
	public float compassRotateSpeed; //the speed the compass rotates in local mode
	public float mapViewHeight; //the height of the camera in map view mode
	[Range(1.0f, 50.0f)]
	public float zoomSpeed; //the speed of zoom in and out
	public bool resetLocalView; //reset to a different position in local view mode every time we enter
	public Vector2 cameraFollowOffset;

	private GameObject m_mainCamera;
	private Transform m_transform;
	private Transform m_mainCameraTransform;
	private Transform m_moveDirection;
	private Transform m_target;
	/// <summary>
	/// Holds numberOfPoints*2 evenly spaced positions on a circle. Each rotation request moves two
	/// of them.
	/// </summary>
	private List<Vector3> m_cameraPositions = new List<Vector3>();	//2 * numberOfPoints (in case we want to rotate more). We'll calculate them all beforehand
    private Vector3 m_cameraMapPosition = new Vector3();
	private int m_cameraPositionIndex;
	private Vector2 m_currentCameraFollowOffset;
	private CAMERA_STATE m_state;
	private Bounds m_gameBounds;
	private bool m_isMoving;

	//task stuff
	private bool m_sendTaskCameraMovement;
	private bool m_sendTaskCameraRotation;
	private bool m_sendTaskMapCamera;
	private bool m_sentTaskCameraMovement; //so we don't keep sending the task
	private bool m_sentTaskCameraRotation;
	private bool m_sentTaskMapCamera;

	public Transform Target
	{
		get { return m_target; }
		set { m_target = value; }
	}
	public int CameraPositionIndex
	{
		get { return m_cameraPositionIndex; }
		set{ m_cameraPositionIndex = value; }
	}
	
	/// <summary>
	/// The three task listeners remove themselves after their first message. OnEnable and OnDisable
	/// allow for that.
	/// </summary>
	void OnEnable()
	{
		Messenger.AddListener("RotateCameraViewLeft", RotateCameraViewClockwise);
		Messenger.AddListener("RotateCameraViewRight", RotateCameraViewAntiClockwise);
		Messenger.AddListener("GameBoundsChanged", GameBoundsChanged);
		if (m_sendTaskCameraMovement == false)
			Messenger.AddListener("TaskEMoveCamera",  EnableTaskMoveCamera);
		if (m_sendTaskCameraRotation == false)
			Messenger.AddListener("TaskERotateCamera", EnableTaskRotateCamera);
		if (m_sendTaskMapCamera == false)
			Messenger.AddListener("TaskEMapCamera", EnableTaskMapCamera);
		Messenger.AddListener("CompassClicked", MoveToMapView);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("RotateCameraViewLeft",  RotateCameraViewClockwise);
		Messenger.RemoveListener("RotateCameraViewRight", RotateCameraViewAntiClockwise);
		Messenger.RemoveListener("GameBoundsChanged", GameBoundsChanged);
		Messenger.RemoveListener("CompassClicked", MoveToMapView);

		// Each task listener is removed here only if its Enable handler has not already removed
		// it.
		if (m_sendTaskCameraMovement == false)
		{
			Messenger.RemoveListener("TaskEMoveCamera", EnableTaskMoveCamera);
		}
		if (m_sendTaskCameraRotation == false)
		{
			Messenger.RemoveListener("TaskERotateCamera", EnableTaskRotateCamera);
		}
		if (m_sendTaskMapCamera == false)
		{
			Messenger.RemoveListener("TaskEMapCamera", EnableTaskMapCamera);
		}
	}

	private void Start()
	{
		m_mainCamera = Camera.main.gameObject;
		m_transform = transform;
		m_mainCameraTransform = m_mainCamera.transform;
		m_moveDirection = (new GameObject()).transform;
		m_moveDirection.name = "MoveDirection";
		m_moveDirection.parent = m_transform;
		
		//setup camera positions
		SetupCameraPoints();
		//2. align it to one
		m_mainCameraTransform.localPosition = m_cameraPositions[CameraPositionIndex];
	}
	
	void Update()
	{
		// Re-aimed every frame so the camera keeps facing the pivot during the orbit and zoom
		// tweens.
		m_mainCameraTransform.LookAt(transform);
		m_moveDirection.localPosition = m_mainCameraTransform.localPosition;
		// Aiming at a point at localViewHeight keeps MoveDirection's forward level while the pivot
		// is at y 0, so local panning stays on the ground plane.
		m_moveDirection.LookAt(new Vector3(m_transform.position.x,localViewHeight,m_transform.position.z));

		UpdateMovement();

		//simple escape hatch for testing purposes
		if (InputManager.GetKeyDown(KeyCode.Escape, InputContext.GAME))
		{
			UIHud.OpenOptionsMenu();
		}
	}

	//This does things after the update has run to keep objects moving properly
	private void LateUpdate()
	{
		// Clamping runs after Update's movement, so segments are chosen from the in-bounds
		// position.
		KeepCameraWithinBounds();
		//Testing keeping segments local to the camera

		int x = (int)Mathf.Floor(m_transform.position.x / GameManager.s_MapGenerator.segmentSize);
		// Floor, not a plain cast, so negative positions map to negative segments: with
		// segmentSize 10, x = -3 gives -1, not 0.
		int z = (int)Mathf.Floor(m_transform.position.z / GameManager.s_MapGenerator.segmentSize);
		GameManager.s_SegmentViewManager.KeepSegmentsSurrounding(x, z, m_state);
	}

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

	/** ------------------------------ PUBLIC FUNCTIONS  ------------------------------ **/

	public void AlignCameraToIndex()
	{
		// CameraPositionIndex must lie in 0 to m_cameraPositions.Count - 1, and the setter accepts
		// any value.
		m_mainCameraTransform.localPosition = m_cameraPositions[CameraPositionIndex];
	}

	// set the camera to follow the target and determine whether to use the camera offset
	public void SetCameraTarget(Transform target, bool useOffset = false)
	{
		Target = target;
		if (useOffset == true)
		{
			// The offset's y component is applied on the world z axis.
			m_currentCameraFollowOffset = cameraFollowOffset;
		}
		else
		{
			m_currentCameraFollowOffset = Vector2.zero;
		}
	}

	// return the gameobject the camera is following
	// if the camera is not following anything return null
	public GameObject GetCameraTarget()
	{
		if (Target != null)
		{
		    return Target.gameObject;
		}
		return null;
	}
	
	/** ------------------------------ PRIVATE FUNCTIONS ------------------------------ **/
	private void SetupCameraPoints()
	{
		// numberOfPoints is a float, so the loop runs for every whole i below numberOfPoints*2.
		// For example, 4 points give 8 positions 45 degrees apart at localViewHeight.
		for (int i = 0; i < numberOfPoints*2; i++)
		{
			float rad = (360.0f / (numberOfPoints*2) * i) * Mathf.Deg2Rad;
			Vector3 tempPos = new Vector3(localViewRadius*Mathf.Cos(rad),localViewHeight,localViewRadius*Mathf.Sin(rad));
			m_cameraPositions.Add(tempPos);
		}
        //Make a default map view
        m_cameraMapPosition = new Vector3(0.5f, mapViewHeight, -0.5f);
	}

	//handle movement and rotation
	private void UpdateMovement()
	{
		// While a target is set, touch panning is skipped. Each frame the pivot closes 10% of the
		// remaining gap to the target plus offset at y 0, so catch-up speed depends on frame rate.
		if (Target != null)
		{
			// Drags the camera around the target
			m_transform.position = Vector3.Lerp(m_transform.position, new Vector3(Target.position.x + m_currentCameraFollowOffset.x, 0, Target.position.z + m_currentCameraFollowOffset.y), 0.1f);
			return;
		}

		Vector3 moveDirection = Vector3.zero;
		
		if(Input.touchCount>0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				Vector2 delta = Input.GetTouch(0).deltaPosition;

                // Panning is allowed if nothing is under the finger, or if any hit object is
                // tagged UIElementIgnoreCheck.
                bool canMove = false; //Don't let player move if they're on a UI element
                
                //Get the position of the touch
                Vector2 pos = Input.GetTouch(0).position; 
                
                //Setup the event data to raycast with
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                eventData.position = pos;
                
                //List for the result
                List<RaycastResult> results = new List<RaycastResult>();
                //Raycast everything at the position of the touch and put the results in the list
                EventSystem.current.RaycastAll(eventData, results);

                //Check to see if result = nothing
                if (results.Count == 0)
                    canMove = true;

                //Otherwise, loop through result
                else
                {
                    foreach (RaycastResult result in results)
                    {
                        GameObject go = result.gameObject;

                        if (go.tag == "UIElementIgnoreCheck")
                        {
                            canMove = true;
                            break;
                        }
                    }
                }
                    

				if (canMove == true) 
				{
                    // check if the x or y axis is inverted
                    if (OptionsFile.Instance.invertXAxis == true)
                    {
                        delta.x *= -1; // reverses the direction
                    }
                    if (OptionsFile.Instance.invertZAxis == true)
                    {
                        delta.y *= -1; // reverses the direction
                    }

					// In local mode a drag moves against the finger along MoveDirection's axes. In
					// map mode screen x and y become world -x and -z.
					switch(m_state)
					{
					case CAMERA_STATE.LOCAL:
						moveDirection += m_moveDirection.right * -delta.x;
						moveDirection += m_moveDirection.forward * -delta.y;
						break;
					case CAMERA_STATE.MAP:
                        moveDirection = delta;
                        moveDirection.z = -moveDirection.y;
                        moveDirection.y = 0.0f;
                        moveDirection.x = -moveDirection.x;
                        break;
					}
                }
			}
		}

		// TEST CAMERA MOVEMENT SPEED
		moveDirection = moveDirection / 5f;

		if(moveDirection!=Vector3.zero)
		{
			// Input is divided by 5 above and then scaled here. A 50 px drag with sensitivity 2 at
			// 0.016 s per frame moves 50 / 5 * 2 * 0.016 = 0.32 units.
			m_transform.Translate(moveDirection * movementSensitivity * Time.deltaTime, Space.World);
			// Sent at most once, and only after an actual pan.
			if (m_sendTaskCameraMovement == true && m_sentTaskCameraMovement == false)
			{
				Messenger<string, bool>.Broadcast("TaskCMoveCamera", "TaskCMoveCamera", true);
				m_sentTaskCameraMovement = true;
			}
		}
	}
	
	/// <summary>
	/// Steps two positions forward per request and wraps: with 8 positions, index 7 goes to 1.
	/// </summary>
	private void RotateCameraViewAntiClockwise()
	{
		// Ignored while a tween is running or in map view. m_isMoving is cleared only by the named
		// iTween callbacks.
		if(m_isMoving || m_state == CAMERA_STATE.MAP) return;
		
		int currentItem = m_cameraPositionIndex;
		int nextItem = 0;          //the next camera position to go to
		int nextItemAfter = 0;     //the camera position to go to after rotation has started - this is for the compass animation
		
		//1. work out the current camera position item
		nextItem = currentItem + 1;
		
		if(nextItem>=m_cameraPositions.Count)  nextItem = 0;
		
		nextItemAfter = nextItem + 1;
		
		if(nextItemAfter>=m_cameraPositions.Count) nextItemAfter = 0;
		
		m_cameraPositionIndex = nextItemAfter;
		
		//move to the next local position
		m_isMoving = true;
		// iTween calls LocalMoveComplete by name on this object. Renaming it leaves m_isMoving set
		// and blocks every later rotation.
		iTween.MoveTo(m_mainCamera,iTween.Hash("oncomplete","LocalMoveComplete", "oncompletetarget",gameObject, "easetype", iTween.EaseType.linear, "islocal",true,"speed", orbitSpeed, "position",m_cameraPositions[nextItemAfter]));

		//rotate the compass at the same time
		Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", compassRotateSpeed, -1, CAMERA_STATE.NONE, MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	/// <summary>
	/// Mirrors the anticlockwise step: two positions backward per request, so with 8 positions
	/// index 0 goes to 6. The compass gets +1 instead of -1.
	/// </summary>
	private void RotateCameraViewClockwise()
	{
		if(m_isMoving || m_state == CAMERA_STATE.MAP) return;
		
		int currentItem = m_cameraPositionIndex;
		int nextItem = 0;          //the next camera position to go to
		int nextItemAfter = 0;     //the camera position to go to after rotation has started - this is for the compass animation
		
		nextItem = currentItem - 1;
		
		if(nextItem<0) nextItem = m_cameraPositions.Count-1;
		
		nextItemAfter = nextItem - 1;
		
		if(nextItemAfter<0) nextItemAfter = m_cameraPositions.Count-1;
		
		m_cameraPositionIndex = nextItemAfter;
		
		//move to the next local position
		m_isMoving = true; 
		iTween.MoveTo(m_mainCamera,iTween.Hash("oncomplete","LocalMoveComplete", "oncompletetarget",gameObject, "easetype", iTween.EaseType.linear, "islocal",true,"speed", orbitSpeed, "position",m_cameraPositions[nextItemAfter]));
		
		//rotate the compass at the same time
		Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", compassRotateSpeed, 1, CAMERA_STATE.NONE, MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	private void MoveToMapView()
	{
		if(m_isMoving) return;
		
		m_isMoving = true;
        Debug.Log("Current state: " + m_state);
		//switch between map and local states
		switch(m_state)
		{
		case CAMERA_STATE.LOCAL:
			// Uses onstart, so the state becomes MAP and m_isMoving clears as soon as the zoom-out
			// begins rather than when it ends.
			iTween.MoveTo(m_mainCamera,iTween.Hash("onstart","MapMoveComplete", "onstarttarget", gameObject, "onstartparams", CAMERA_STATE.MAP, "easetype", iTween.EaseType.easeOutQuad, "islocal", true, "speed", zoomSpeed, "position",m_cameraMapPosition));
			if (m_sendTaskMapCamera == true && m_sentTaskMapCamera == false)
			{
				Messenger<string, bool>.Broadcast("TaskCMapCamera", "TaskCMapCamera", true);
				m_sentTaskMapCamera = true;
			}
			break;
		// Here MapMoveComplete runs on completion. The state stays MAP, and rotation stays
		// blocked, until the camera reaches the local position.
		case CAMERA_STATE.MAP:

			//reset values for local view
			if(resetLocalView) m_cameraPositionIndex = 0;
			
			//move the camera to a local position
			iTween.MoveTo(m_mainCamera,iTween.Hash("oncomplete","MapMoveComplete", "oncompleteparams", CAMERA_STATE.LOCAL,"oncompletetarget",gameObject, "easetype", iTween.EaseType.easeOutQuad, "islocal",true, "speed", zoomSpeed, "position",m_cameraPositions[m_cameraPositionIndex]));

			//reset compass
			Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", compassRotateSpeed, 0, CAMERA_STATE.MAP, MessengerMode.DONT_REQUIRE_LISTENER);
			break;
		}
	}

	void LocalMoveComplete()
	{
		Debug.Log("[CameraManager.cs] Local camera rotation completed");
		m_isMoving = false;
		if (m_sendTaskCameraRotation == true && m_sentTaskCameraRotation == false)
		{
			Messenger<string, bool>.Broadcast("TaskCRotateCamera", "TaskCRotateCamera", true);
			m_sentTaskCameraRotation = true;
		}
	}
	
	void MapMoveComplete(CAMERA_STATE toState)
	{
		// The only place the state changes. It receives the CAMERA_STATE passed as the tween's
		// start or complete parameter.
		m_state = toState;
		Debug.Log("[CameraManager.cs] Camera state change complete. Current State: " + m_state);
		m_isMoving = false;

		if(m_state == CAMERA_STATE.MAP)
		{
			//set the compass as if the camera had moved to the map position
			Messenger<float, int, CAMERA_STATE>.Broadcast("RotateCompass", compassRotateSpeed, 0, CAMERA_STATE.LOCAL, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void KeepCameraWithinBounds()
	{
		// The bounds start with zero size, so no clamping happens until GameBoundsChanged has run.
		if (m_gameBounds.size.magnitude > 0.0f)
		{
			float xPos = Mathf.Clamp(m_transform.position.x, m_gameBounds.min.x, m_gameBounds.max.x);
			float zPos = Mathf.Clamp(m_transform.position.z, m_gameBounds.min.z, m_gameBounds.max.z);
			m_transform.position = new Vector3(xPos, m_transform.position.y, zPos);
		}
	}

	void GameBoundsChanged()
	{
		// Equals 2 * TiersUnlocked: 1 tier gives 2, 3 tiers give 6.
		int numberOfSegments = (SaveFile.Instance.TiersUnlocked - 1) * 2 + 2;
		float newSize = (float)numberOfSegments * GameManager.s_MapGenerator.segmentSize * 1.5f;

		Vector3 center = new Vector3(GameManager.s_MapGenerator.segmentSize / 2f, 0.0f, GameManager.s_MapGenerator.segmentSize / 2f);
		// Bounds takes a full size, so the pivot can go newSize / 2 each way from center. With 1
		// tier and segmentSize 10, the size is 30 and x runs from -10 to 20.
		Vector3 size = new Vector3(newSize, 100.0f,newSize);

		m_gameBounds = new Bounds(center, size);
		Debug.Log("Bounds changed");
	}

	public CAMERA_STATE GetState()
	{
		return m_state;
	}
}
