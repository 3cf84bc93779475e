using UnityEngine;

/// <summary>
/// The radial selector: on a click or touch release in the GAME input context it raycasts from the
/// main camera into the city and runs the IComponentCallback handlers of the selectable object hit.
/// A cat whose callback carries on becomes the camera's target.
/// </summary>
public class RadialSelector : MonoBehaviour
{
	// Set by the click-cat task message; the completion message is sent once, on the next cat click.
	private bool m_sendTaskClickCat;
	private bool m_sentTaskClickCat;

	void OnEnable()
	{
		Messenger.AddListener("TaskEClickCat", EnableTaskClickCat);
	}

	void OnDisable()
	{
		// The handler removes itself when it fires, so it is only removed here if it never did.
		if (!m_sendTaskClickCat)
		{
			Messenger.RemoveListener("TaskEClickCat", EnableTaskClickCat);
		}
	}

	void EnableTaskClickCat()
	{
		m_sendTaskClickCat = true;
		Messenger.RemoveListener("TaskEClickCat", EnableTaskClickCat);
	}

	void Update()
	{
		if (InputManager.GetMouseButtonUp(0, InputContext.GAME))
		{
			Select(Input.mousePosition);
		}
		else if (InputManager.GetCurrentContext() == InputContext.GAME && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
		{
			Select(Input.GetTouch(0).position);
		}
	}

	/// <summary>
	/// Only objects tagged Selectable answer (kittens, enemies and leaving cats are not). The
	/// callbacks run before the camera is targeted, so the HUD can still tell which cat it followed.
	/// </summary>
	void Select(Vector3 screenPosition)
	{
		RaycastHit hit;

		if (!Physics.Raycast(Camera.main.ScreenPointToRay(screenPosition), out hit))
		{
			return;
		}

		GameObject selected = hit.collider.gameObject;

		if (selected.tag != Tags.SELECTABLE)
		{
			return;
		}

		foreach (IComponentCallback callback in selected.GetComponents<IComponentCallback>())
		{
			// A callback returning false stops the rest (a cat that is fighting or mating).
			if (!callback.Callback())
			{
				return;
			}

			if (callback.type == SELECTOR_TYPE.CAT)
			{
				GameManager.s_CameraManager.SetCameraTarget(selected.transform, true);

				if (m_sendTaskClickCat && !m_sentTaskClickCat)
				{
					Messenger<string, bool>.Broadcast("TaskCClickCat", "TaskCClickCat", true);
					m_sentTaskClickCat = true;
				}
			}
		}
	}
}
