using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's cat window (the CATS managed window): a plain list of the colony's cats, one name a
/// line, and the stat menu of the cat picked in the radial menu. The entity controller is told when
/// the window is open, so it only sends CatsChanged then (enemy cats that join send it always).
/// </summary>
public class UICatWindow : UICore
{
	[Tooltip("The window panel that UIHud manages")]
	public GameObject catWindow;

	[Tooltip("Lists the colony's cats, one name a line")]
	public Text catListText;

	[Tooltip("The stat menu inside the window, hidden until a cat's stats are opened")]
	public UIStatMenu statMenu;

	private bool m_open;
	private bool m_statOpen;

	// Set by the open-stat-menu task message; the completion message is sent once.
	private bool m_sendTaskOpenStatMenu;
	private bool m_sentTaskOpenStatMenu;

	public bool Open
	{
		get { return m_open; }
	}

	public bool StatOpen
	{
		get { return m_statOpen; }
	}

	void OnEnable()
	{
		Messenger<EntityStats>.AddListener("OpenStatMenu", OpenStatMenu);
		Messenger.AddListener("CatsChanged", RefreshCatList);
		Messenger.AddListener("TaskEOpenStatMenu", EnableTaskOpenStatMenu);
	}

	void OnDisable()
	{
		Messenger<EntityStats>.RemoveListener("OpenStatMenu", OpenStatMenu);
		Messenger.RemoveListener("CatsChanged", RefreshCatList);

		// The handler removes itself when it fires, so it is only removed here if it never did.
		if (!m_sendTaskOpenStatMenu)
		{
			Messenger.RemoveListener("TaskEOpenStatMenu", EnableTaskOpenStatMenu);
		}
	}

	void EnableTaskOpenStatMenu()
	{
		m_sendTaskOpenStatMenu = true;
		Messenger.RemoveListener("TaskEOpenStatMenu", EnableTaskOpenStatMenu);
	}

	/// <summary>
	/// Toggles the window, like the other managed windows, and only during gameplay input.
	/// </summary>
	public override void OpenWindow()
	{
		if (InputManager.GetCurrentContext() != InputContext.GAME)
		{
			return;
		}

		if (m_open)
		{
			CloseCatWindow();
		}
		else
		{
			ShowWindow();
		}
	}

	/// <summary>
	/// Hides the window and its stat menu. The camera target is left to the caller.
	/// </summary>
	public void CloseCatWindow()
	{
		statMenu.gameObject.SetActive(false);
		catWindow.SetActive(false);
		m_statOpen = false;
		m_open = false;

		EntityController.Get().SetUIOpen(false);
	}

	void ShowWindow()
	{
		catWindow.SetActive(true);
		m_open = true;

		EntityController.Get().SetUIOpen(true);
		RefreshCatList();
	}

	/// <summary>
	/// The stat button of the radial menu: opens the window on this cat's stats. The stat menu is
	/// given its cat before it is shown, since its Update reads the cat.
	/// </summary>
	void OpenStatMenu(EntityStats catStats)
	{
		if (!m_open)
		{
			ShowWindow();
		}

		statMenu.Init(catStats);
		statMenu.gameObject.SetActive(true);
		m_statOpen = true;

		if (m_sendTaskOpenStatMenu && !m_sentTaskOpenStatMenu)
		{
			Messenger<string, bool>.Broadcast("TaskCOpenStatMenu", "TaskCOpenStatMenu", true);
			m_sentTaskOpenStatMenu = true;
		}
	}

	/// <summary>
	/// Rebuilds the list from the entity controller: colony cats and kittens, not enemies.
	/// </summary>
	void RefreshCatList()
	{
		string catList = string.Empty;

		foreach (GameObject entity in EntityController.Get().m_entities)
		{
			EntityStats stats = entity.GetComponent<EntityStats>();

			if (!stats.isEnemyCat && !stats.isEnemy)
			{
				if (catList.Length > 0)
				{
					catList += "\n";
				}
				catList += stats.GetName();
			}
		}

		catListText.text = catList;
	}
}
