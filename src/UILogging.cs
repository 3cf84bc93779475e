/*
 * Provides an in-game debug console that captures Unity log messages, filters them by severity and
 * runs typed commands. HandleLog and the command handlers both append LogEntry records to
 * m_logEntries and render the new entry with AddEntry. The three toggle methods flip a severity
 * filter, and ReconstructLog then redraws the whole text from the stored entries, so changing a
 * filter also affects past messages. Update refreshes an FPS readout and opens the frame when Tab
 * is pressed. SaveLog writes every stored entry to a file regardless of the filters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UILogging : MonoBehaviour
{
	/// <summary>
	/// An immutable record of one message, its stack trace and its severity, kept so the log can be
	/// redrawn or saved later.
	/// </summary>
	public class LogEntry
	{
		private string entryText;
		private string stackTrace;
		private LoggingType type;

		public LogEntry(string message, string trace, LoggingType messageType)
		{
			entryText = message;
			type = messageType;
			stackTrace = trace;
		}

		public string Text
		{
			get { return entryText; }
		}

		public LoggingType Type
		{
			get { return type; }
		}

		public string Trace
		{
			get { return stackTrace; }
		}
	}

	//-------Public
	[Tooltip("Button to open the window to control if you see normal logs")]
	public GameObject logButton;

	[Tooltip("Button to open the window to control if you see warning logs")]
	public GameObject warningButton;

	[Tooltip("Button to open the window to control if you see error logs")]
	public GameObject errorButton;

	[Tooltip("Button to open the open/close the whole window")]
	public GameObject openButton;

	[Tooltip("The window that contains all the buttons and log text")]
	public GameObject loggingItem;

	[Tooltip("The read only text that contains the log text")]
	public Text logText;

	[Tooltip("Read only text that contains fps information")]
	public Text fpsText;

	[Tooltip("The text inputfield that allows us to use commands")]
	public InputField inputField;

	/// <summary>
	/// The buttons Text component
	/// </summary>
	public Text openButtonText;

	//-------Private
	private List<LogEntry> m_logEntries = new List<LogEntry>();
	private bool m_LogOpen;
	private bool m_WarningOpen;
	private bool m_ErrorOpen;
	private float m_AccumulatedFPS;
	private int m_Frames;
	private float m_TimeLeft;

	void OnEnable ()
	{
		// Routes all Unity log output into HandleLog until OnDisable clears the callback.
		Application.RegisterLogCallback(HandleLog);
		// Normal logs are shown whenever the console is enabled; the toggle is only flipped when off.
		if (!m_LogOpen)
			OpenNormalLog();
	}

    void OnDisable()
    {
        Application.RegisterLogCallback(null);
    }

	private void AddEntry(LogEntry entry)
	{
		// Each severity has its own colour and filter flag. Command entries are always shown,
		// whatever the filters.
		bool isTraceLoggable = ShouldPrintTrace(entry);
		bool isAbleToLog = false;
		string logTextColour;

		switch (entry.Type)
		{
			case LoggingType.Error:
				logTextColour = "red";
				isAbleToLog = m_ErrorOpen;
				break;
			case LoggingType.Warning:
				logTextColour = "yellow";
				isAbleToLog = m_WarningOpen;
				break;
			case LoggingType.Command:
				logTextColour = "grey";
				isAbleToLog = true;
				break;
			default :
				logTextColour = "white";
				isAbleToLog = m_LogOpen;
				break;
		}

		if (isAbleToLog)
		{
			// Entries are wrapped in rich-text colour tags. An error appears, for example, as
			// `<color=red>msg</color>` followed by its trace in the same colour.
			logText.text += string.Format("<color={0}>{1}</color>\n", logTextColour, entry.Text);
			if (isTraceLoggable)
			logText.text += string.Format("<color={0}>{1}</color>\n", logTextColour, entry.Trace);
		}
	}

	private void ReconstructLog()
	{
		// The text is cleared first so that redrawing under new filter settings does not duplicate
		// entries.
		logText.text = string.Empty;
		foreach (LogEntry entry in m_logEntries)
		{
			AddEntry(entry);
		}
	}

	public void TestOpenLog()
	{
		// The window is only shown if at least one severity filter is on. When it is shown, it is
		// redrawn to match the filters.
		bool shouldOpen = m_LogOpen || m_WarningOpen || m_ErrorOpen;
		loggingItem.SetActive(shouldOpen);
		if (shouldOpen)
		{
			ReconstructLog();
		}
	}

	private static bool ShouldPrintTrace(LogEntry entry)
	{
		// Errors always include their trace and warnings never do. Any other entry includes its
		// trace only when its text contains "Exception".
		switch (entry.Type)
		{
			case LoggingType.Error:
				return true;
			case LoggingType.Warning:
				return false;
			default :
				return entry.Text.Contains("Exception");
		}
	}

	public void SaveLog()
	{
		// The path is built with backslash separators. The file name includes DateTime.ToFileTime,
		// so each save gets a distinct file.
		string directoryPath = string.Format("{0}\\Logs", Application.persistentDataPath);
		string totalPath = directoryPath + string.Format("\\CityBlockCats-{0}.log", DateTime.Now.ToFileTime());

		string text = string.Empty;

		//Make the directory where the log will be saved
		if (!Directory.Exists(directoryPath))
		{
			Directory.CreateDirectory(directoryPath);
		}

		//Read through the existing log
		foreach ( LogEntry entry in m_logEntries)
		{
			text += entry.Text + '\n';
			// Saved output ignores the on-screen filters but applies the same trace rule as the
			// display.
			if (ShouldPrintTrace(entry))
				text += entry.Trace + '\n';
		}

		//convert the string to a byte array
		byte[] myByte = System.Text.Encoding.UTF8.GetBytes(text);

		//Write all bytes to this location
		File.WriteAllBytes(totalPath, myByte);
		Debug.Log(string.Format("Debug log saved to: {0}", totalPath));
	}

	public void OpenLoggingFrame()
	{
		// Opening pushes the LOGGING input context and closing removes it, which makes HUD
		// controls that check for GAME ignore input while the console is up.
		if (loggingItem.activeSelf)
		{
			loggingItem.SetActive(false);
			openButtonText.text = "Open";
			InputManager.RemoveInputContext(InputContext.LOGGING);
		}
		else
		{
			loggingItem.SetActive(true);
			openButtonText.text = "Close";
			InputManager.AddInputContext(InputContext.LOGGING);
			// Selecting the field and simulating a click puts the caret in the input box, so the
			// user can type at once.
			EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
			inputField.OnPointerClick(new PointerEventData(EventSystem.current));
		}
	}

	public void OpenNormalLog()
	{
		// Each toggle flips its filter, tints its button (grey when off) and redraws the log.
		m_LogOpen = !m_LogOpen;
		if (m_LogOpen)
		{
			logButton.GetComponent<Image>().color = Color.white;
		}
		else
		{
			logButton.GetComponent<Image>().color = Color.grey;
		}

		ReconstructLog();
	}

	public void OpenWarningLog()
	{
		m_WarningOpen = !m_WarningOpen;
		if (m_WarningOpen)
		{
			warningButton.GetComponent<Image>().color = Color.yellow;
		}
		else
		{
			warningButton.GetComponent<Image>().color = Color.grey;
		}

		ReconstructLog();
	}

	public void OpenErrorLog()
	{
		m_ErrorOpen = !m_ErrorOpen;
		if (m_ErrorOpen)
		{
			errorButton.GetComponent<Image>().color = Color.red;
		}
		else
		{
			errorButton.GetComponent<Image>().color = Color.grey;
		}

		ReconstructLog();
	}

	/// <summary>
	/// The frame rate shown is the mean of timeScale divided by the unscaled frame time over about
	/// half a second. With timeScale at 0, for example while paused, it reads 0.
	/// </summary>
	private void Update()
	{
		//Update the FPS counter
		m_TimeLeft -= Time.unscaledDeltaTime;
		// m_TimeLeft starts at 0, so the first frame publishes a reading straight away. For
		// example, with timeScale 1 at 0.0167 s per frame each sample adds about 60.
		m_AccumulatedFPS += Time.timeScale / Time.unscaledDeltaTime;
		++m_Frames;

		if (m_TimeLeft <= 0.0)
		{
			fpsText.text = "FPS: " + (m_AccumulatedFPS / m_Frames).ToString("f2");
			m_TimeLeft = 0.5f;
			m_AccumulatedFPS = 0f;
			m_Frames = 0;
		}
		//Check if "tab" is pressed
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			OpenLoggingFrame();
		}
	}

	public void HandleInputCommands()
	{
		// An empty submit does nothing. Otherwise the typed text is logged before it is parsed.
		if (inputField.text != string.Empty)
		{
			//Add the users input command to the log text
			LogEntry commandInput = new LogEntry(inputField.text, string.Empty, LoggingType.Command);
			m_logEntries.Add(commandInput);
			AddEntry(commandInput);

			//Parse
			string[] command = inputField.text.Split('/');
			inputField.text = string.Empty;//reset the text

			//add a new command case statement for each new command
			switch (command[0].Trim().ToLower())
			{
				case "spawn cat":
					EntityController.Get().SpawnEntity(ENTITY_SPAWN_TYPE.RANDOM);
					LogCommandOutcome("Random cat spawned");
					break;

				case "spawn enemy":
					EntityController.Get().SpawnEntity(ENTITY_SPAWN_TYPE.ENEMYCAT);
					LogCommandOutcome("Enemy cat spawned");
					break;

				case "spawn mouse":
					EntityController.Get().SpawnEntity(ENTITY_SPAWN_TYPE.ENEMYMISC);
					LogCommandOutcome("Enemy mouse spawned");
					break;

				case "add score":
					int adds = 1;
					// TryParse sets adds to 0 when it fails, so adds is put back to 1. A negative
					// number leaves the loop with no iterations.
					if (command.Length > 1 && command[1] != null && !int.TryParse(command[1], out adds))
						adds = 1;

					for (int i = 0; i < adds; i++)
						ScoreManager.UpdateScore(ScoringEvents.ADD_SCORE, 1);
					break;

				case "spend score":
					ScoreManager.SpendScore(1);
					break;

				case "delete save":
					SaveFile.Delete();
					LogCommandOutcome("Save deleted");
					break;

				case "save":
					SaveFile.Instance.Save();
					LogCommandOutcome("Game saved");
					break;

				case "end game":
					EntityController.GameOverMessage();
					break;

				case "exit":
					// Inside the Main scene, "exit" restores timeScale to 1 before returning to
					// the menu, so that the menu is not left paused.
					if (SceneManager.IsSceneOpen(SCENES.Main))
					{
						Time.timeScale = 1.0f;
						GameManager.ExitGame(false);
						LogCommandOutcome("Exiting to main menu");
					}
					else
						Application.Quit();
					break;

				case "unlock":
                    SegmentUnlockManager.Get().UnlockNewSegment(1);
					break;

                case "cat leave":
                    // Targets the entity at index 0 of the controller's list, and does nothing if
                    // there is none or it has no EntityBehaviour.
                    GameObject entity = EntityController.Get().GetEntity(0);
                    if (entity != null)
                    {
                        EntityBehaviour behaviour = entity.GetComponent<EntityBehaviour>();
                        if (behaviour != null)
                        {
                            behaviour.EntityDead();
                        }
                    }

                    break;

				case "help":
					LogCommandOutcome("\nCurrent commands: " +
					"\nspawn cat   -   Spawns a new random cat " +
					"\nspawn enemy   -   Spawns an enemy cat " +
					"\nspawn mouse   -   Spawns an enemy mouse " +
					"\nspend score   -   Spends one score point " +
					"\nadd score   -   adds one score point " +
					"\ndelete save   -   deletes the current save " + 
                    "\ncat leave - makes first entity in list leave the map " +
					"\nsave   -   saves the current game " +
					"\nexit   -   exits the game without saving"+
					"\nend game   -   force a game over"
					);
					break;

				default:
					// The echo uses the raw first segment, so spaces and case appear as typed.
					LogCommandOutcome(command[0] + " is not a command");
					break;

			}
		}
	}

	private void LogCommandOutcome(string text)
	{
		//Add the user command outcomes to the log text
		LogEntry commandOutcome = new LogEntry("Command Responce: " + text, string.Empty, LoggingType.Command);
		m_logEntries.Add(commandOutcome);
		AddEntry(commandOutcome);
	}

	//Callback from native unity log to console. Overrides the default implementation
	private void HandleLog(string logstring, string stackTrace, LogType type)
	{
		LoggingType logType;
		switch (type)
		{
			// Exceptions and asserts count as errors, so they go through the error filter and
			// always print their trace.
			case LogType.Error:
			case LogType.Exception:
			case LogType.Assert:
				logType = LoggingType.Error;
				break;
			case LogType.Warning:
				logType = LoggingType.Warning;
				break;
			default:
				logType = LoggingType.Log;
				break;
		}
		LogEntry entry = new LogEntry(logstring, stackTrace, logType);

		m_logEntries.Add(entry);
		AddEntry(entry);
	}
}
