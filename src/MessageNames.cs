/*
 * Holds string constants for named messages, plus a task enum and a lookup that turns each enum
 * member into its string. Task messages come in two parallel sets, E and C, each covering the same
 * fourteen actions. The enum lists the E set first (values 0 to 13) and the C set after it (14 to
 * 27). EnumToString matches members to constants by name, not by position.
 */
using UnityEngine;

public class MessageNames {
	/// <summary>
	/// The enum is int-backed and numbered implicitly from 0, so inserting or reordering members
	/// shifts every later value, and anything stored or compared as a number would then refer to a
	/// different task. Its member order differs from the order of the string constants below.
	/// </summary>
	public enum TASK_MESSAGES : int {TASK_E_MOVE_CAMERA, TASK_E_ROTATE_CAMERA, TASK_E_CLICK_CAT, TASK_E_SET_CAT_HUNGRY,
									TASK_E_SET_CAT_LOVE,TASK_E_SET_CAT_ANGRY,TASK_E_OPEN_STAT_MENU,TASK_E_MATE,
									TASK_E_FEED,TASK_E_SLEEP,TASK_E_FIGHT,TASK_E_CAT_NUMBER, TASK_E_MAP_CAMERA, TASK_E_3RD_SEGMENT,
									TASK_C_MOVE_CAMERA, TASK_C_ROTATE_CAMERA, TASK_C_CLICK_CAT, TASK_C_SET_CAT_HUNGRY,
									TASK_C_SET_CAT_LOVE,TASK_C_SET_CAT_ANGRY,TASK_C_OPEN_STAT_MENU,TASK_C_MATE,
									TASK_C_FEED,TASK_C_SLEEP,TASK_C_FIGHT,TASK_C_CAT_NUMBER, TASK_C_MAP_CAMERA, TASK_C_3RD_SEGMENT};
	/// <summary>
	/// Code that matches on these compares the string values, not the constant names, so editing a
	/// value changes the message for every user of the constant.
	/// </summary>
	public const string ROTATE_CAMERA_VIEW_LEFT = "RotateCameraViewLeft";
	public const string ROTATE_CAMERA_VIEW_RIGHT = "RotateCameraViewRight";
	public const string GAME_BOUNDS_CHANGED = "GameBoundsChanged";
	public const string CATS_CHANGED = "CatsChanged";
	public const string ADDED_NEW_ACTIVE_TASK = "AddedNewTask";
	public const string COMPASS_CLICKED = "CompassClicked";
	public const string SHOW_AUTO_SAVE_ICON = "ShowAutoSaveIcon";
	public const string HIDE_AUTO_SAVE_ICON = "HideAutoSaveIcon";
	public const string CLOSE_RADIAL_MENU = "CloseRadialMenu";
	public const string LOCALE_CHANGED = "LocaleChanged";
	public const string OPEN_STAT_MENU = "OpenStatMenu";
	public const string OPEN_RADIAL_MENU = "OpenRadialMenu";
	public const string OPEN_TUTORIAL_INFO = "OpenTutorialInfo";
	public const string SEND_NORMAL_NOTIFICATION = "SendNormalNotification";
	public const string UPDATE_TASKTEXT = "UpdateTaskText";
	public const string UPDATE_SCORE = "UpdateScore";
	
	/// <summary>
	/// E-set task strings. Each one pairs with the TASK_MESSAGES member of the same name through
	/// EnumToString.
	/// </summary>
	public const string TASK_E_CAT_NUMBER = "TaskECatNumber";
	public const string TASK_E_MOVE_CAMERA = "TaskEMoveCamera";
	public const string TASK_E_ROTATE_CAMERA = "TaskERotateCamera";
	public const string TASK_E_CLICK_CAT = "TaskEClickCat";
	public const string TASK_E_SET_CAT_HUNGRY = "TaskESetCatHungry";
	public const string TASK_E_SET_CAT_LOVE = "TaskESetCatLove";
	public const string TASK_E_SET_CAT_ANGRY = "TaskESetCatAngry";
	public const string TASK_E_OPEN_STAT_MENU = "TaskEOpenStatMenu";
	public const string TASK_E_MATE = "TaskEMate";
	public const string TASK_E_FEED = "TaskEFeed";
	public const string TASK_E_SLEEP = "TaskESleep";
	public const string TASK_E_FIGHT = "TaskEFight";
	public const string TASK_E_MAP_CAMERA = "TaskEMapCamera";
	public const string TASK_E_3RD_SEGMENT = "TaskE3rdSegment";
	/// <summary>
	/// These segment and requirement names have no enum member, so EnumToString never returns them.
	/// </summary>
	public const string SEGMENT_UNLOCKED = "SegmentUnlocked";
	public const string SEGMENT_UNLOCKED_SPAWN_ENEMIES = "SegmentUnlockedSpawnEnemies";
	public const string SEGMENT_BECAME_VISIBLE = "SegmentBecameVisible";
	public const string SEGMENT_BECAME_INVISIBLE = "SegmentBecameInvisible";
	public const string SEGMENT_DESTROY = "SegmentDestroy";
	public const string SEGMENT_JUST_CREATED = "SegmentJustCreated";
	public const string TASK_REQUIREMENTS_MET = "TaskRequirementsMet";
	
	/// <summary>
	/// The C-set counterparts of the E strings, mapped the same way from the second half of
	/// TASK_MESSAGES.
	/// </summary>
	public const string TASK_C_CAT_NUMBER = "TaskCCatNumber";
	public const string TASK_C_MOVE_CAMERA = "TaskCMoveCamera";
	public const string TASK_C_ROTATE_CAMERA = "TaskCRotateCamera";
	public const string TASK_C_CLICK_CAT = "TaskCClickCat";
	public const string TASK_C_SET_CAT_HUNGRY = "TaskCSetCatHungry";
	public const string TASK_C_SET_CAT_LOVE = "TasCSetCatLove";
	public const string TASK_C_SET_CAT_ANGRY = "TaskCSetCatAngry";
	public const string TASK_C_OPEN_STAT_MENU = "TaskCOpenStatMenu";
	public const string TASK_C_MATE = "TaskCMate";
	public const string TASK_C_FEED = "TaskCFeed";
	public const string TASK_C_SLEEP = "TaskCSleep";
	public const string TASK_C_FIGHT = "TaskCFight";
	public const string TASK_C_MAP_CAMERA = "TaskCMapCamera";
	public const string TASK_C_3RD_SEGMENT = "TaskC3rdSegment";

	public const string ROTATE_COMPASS = "RotateCompass";
	
	/// <summary>
	/// Uses one explicit case per member, so a newly added enum member needs its own case here or
	/// it falls through to the default below. Example: (TASK_MESSAGES)14 is TASK_C_MOVE_CAMERA and
	/// returns "TaskCMoveCamera".
	/// </summary>
	public static string EnumToString(TASK_MESSAGES item){
		switch(item){
			case TASK_MESSAGES.TASK_E_MOVE_CAMERA: return TASK_E_MOVE_CAMERA;
			case TASK_MESSAGES.TASK_E_ROTATE_CAMERA: return TASK_E_ROTATE_CAMERA;
			case TASK_MESSAGES.TASK_E_CLICK_CAT: return TASK_E_CLICK_CAT;
			case TASK_MESSAGES.TASK_E_SET_CAT_HUNGRY: return TASK_E_SET_CAT_HUNGRY;
			case TASK_MESSAGES.TASK_E_SET_CAT_LOVE: return TASK_E_SET_CAT_LOVE;
			case TASK_MESSAGES.TASK_E_SET_CAT_ANGRY: return TASK_E_SET_CAT_ANGRY;
			case TASK_MESSAGES.TASK_E_OPEN_STAT_MENU: return TASK_E_OPEN_STAT_MENU;
			case TASK_MESSAGES.TASK_E_MATE: return TASK_E_MATE;
			case TASK_MESSAGES.TASK_E_FEED: return TASK_E_FEED;
			case TASK_MESSAGES.TASK_E_SLEEP: return TASK_E_SLEEP;
			case TASK_MESSAGES.TASK_E_FIGHT: return TASK_E_FIGHT;
			case TASK_MESSAGES.TASK_E_CAT_NUMBER: return TASK_E_CAT_NUMBER;
			case TASK_MESSAGES.TASK_E_MAP_CAMERA: return TASK_E_MAP_CAMERA;
			case TASK_MESSAGES.TASK_E_3RD_SEGMENT: return TASK_E_3RD_SEGMENT;
			
			
			case TASK_MESSAGES.TASK_C_MOVE_CAMERA: return TASK_C_MOVE_CAMERA;
			case TASK_MESSAGES.TASK_C_ROTATE_CAMERA: return TASK_C_ROTATE_CAMERA;
			case TASK_MESSAGES.TASK_C_CLICK_CAT: return TASK_C_CLICK_CAT;
			case TASK_MESSAGES.TASK_C_SET_CAT_HUNGRY: return TASK_C_SET_CAT_HUNGRY;
			case TASK_MESSAGES.TASK_C_SET_CAT_LOVE: return TASK_C_SET_CAT_LOVE;
			case TASK_MESSAGES.TASK_C_SET_CAT_ANGRY: return TASK_C_SET_CAT_ANGRY;
			case TASK_MESSAGES.TASK_C_OPEN_STAT_MENU: return TASK_C_OPEN_STAT_MENU;
			case TASK_MESSAGES.TASK_C_MATE: return TASK_C_MATE;
			case TASK_MESSAGES.TASK_C_FEED: return TASK_C_FEED;
			case TASK_MESSAGES.TASK_C_SLEEP: return TASK_C_SLEEP;
			case TASK_MESSAGES.TASK_C_FIGHT: return TASK_C_FIGHT;
			case TASK_MESSAGES.TASK_C_CAT_NUMBER: return TASK_C_CAT_NUMBER;
			case TASK_MESSAGES.TASK_C_MAP_CAMERA: return TASK_C_MAP_CAMERA;
			case TASK_MESSAGES.TASK_C_3RD_SEGMENT: return TASK_C_3RD_SEGMENT;
		}
		// Reached only for values outside the 28 named members, such as (TASK_MESSAGES)99, which
		// return the E move-camera string instead of throwing.
		return TASK_E_MOVE_CAMERA;
	}
}
