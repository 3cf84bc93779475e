/*
 * Declares the game's shared enums and the generic Callback delegates that take zero to three
 * typed arguments. Most enums give explicit integer values, so a member keeps its number when
 * others are added or moved.
 */
using UnityEngine;




public enum BuildingType 
{
    FOOD = 0,
    SLEEP = 1,
    NONE = 2
}

/// <summary>
/// Values start at 1, so a cast from zero or the default value gives no named member.
/// </summary>
public enum CAT_PORTRAIT 
{
    PORTRAITA = 1,
    PORTRAITB = 2,
    PORTRAITC = 3,
    PORTRAITD = 4,
    PORTRAITE = 5,
    PORTRAITF = 6,
}

/// <summary>
/// Like CAT_PORTRAIT, numbering starts at 1 and zero has no named member.
/// </summary>
public enum CAT_TEXTURE 
{
    TEXTUREA = 1,
    TEXTUREB = 2,
    TEXTUREC = 3,
    TEXTURED = 4,
    TEXTUREE = 5,
    TEXTUREF = 6,
}

public enum ENTITY_SPAWN_TYPE
{
  RANDOM = 0,
  PARENT = 1,
  ENEMYCAT = 2,
  ENEMYMISC = 3,
}

public enum CAMERA_STATE
{
    LOCAL = 0,
    MAP = 1,
    NONE = 2
}

public enum TRANSITION
{
    INSTANT = 0,
    FADE = 1
}

public enum TRACK_TYPE
{
    BGM = 0,
    AFX = 1,
    SFX = 2
}

public enum SCENES
{
  DebugLogging = 0,
  Loading = 1,
  Options = 2,
  Menu = 3,
  Credits = 4,
  Splash = 5,
  Hud = 6,
  Main = 7,
  Messaging = 8,
  AmbientSplash = 9
}

/// <summary>
/// The four Callback delegates share one name and differ only in their number of generic
/// parameters, which C# allows.
/// </summary>
public delegate void Callback();

public delegate void Callback<T>( T arg1 );

public delegate void Callback<T,U>( T arg1, U arg2 );

public delegate void Callback<T,U,V>( T arg1, U arg2, V arg3 );

public enum NormalNotificationEnum
{
  MATING_FAILED = 0,
  MATING_SUCCESSFUL = 1,
  CAT_ENTER_CITY = 2,
  ENEMY_CAT = 3,
  ENEMY_JOINS = 4,
  LOSE_FIGHT = 5,
  LOSE_FIGHT_RAT = 6,
  NEW_SEGMENT = 7,
  RAT_ENTER = 8,
  WIN_FIGHT = 9,
  WIN_FIGHT_RAT = 10,
  DOES_NOT_WANT_MATE = 11,
  CAT_LEFT = 12,
}

public enum InputContext
{
  MENU,
  GAME,
  FOLLOWING_CAT,
  OPTIONS,
  LOADING,
  TUTORIAL,
  LOGGING
}

public enum MessengerMode 
{
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER,
}

/// <summary>
/// Serializable lets Unity store a personality in serialized fields.
/// </summary>
[System.Serializable]
public enum PERSONALITY
{
	AGGRESSIVE = 0,
	DEFENSIVE = 1,
	LAZY = 2,
	GREEDY = 3
}

/// <summary>
/// Uses the same names and numbers as PERSONALITY, so casting one to the other through int maps
/// each member to its namesake.
/// </summary>
public enum BuildingPassive
{
  AGGRESSIVE = 0,
  DEFENSIVE = 1,
  LAZY = 2,
  GREEDY = 3
}

/// <summary>
/// DEAD and YIELDED follow the numbered behaviour states at 9 and 10.
/// </summary>
[System.Serializable]
public enum ENTITY_STATE
{
	WANDER = 0,
	HUNGRY = 1,
	SLEEPY = 2,
	ANGRY = 3,
	LOVE = 4,
	EATING = 5,
	SLEEPING = 6,
	FIGHTING = 7,
	MATING = 8,
  DEAD = 9,
  YIELDED = 10
	
}

public enum SELECTOR_TYPE
{
  CAT,
  BUILDING
}

/// Unity doesn't seem to respect QualitySettings between sessions, so we use our own enum and casting
/// to keep our options in order.
public enum QualityLevel
{
  FASTEST = 0,
  FAST = 1,
  SIMPLE_NO_SHADOWS = 2,
  SIMPLE = 3,
  GOOD = 4,
  BEAUTIFUL = 5,
  FANTASTIC = 6
}

public enum ScoringEvents
{
  CAT_BRED = 0,
  UNLOCKED_SEGMENT = 1,
  CAT_COMBAT_LOSS = 2,
  CAT_COMBAT_WIN = 3,
  PLENTIFUL_FOOD = 4,
  PLENTIFUL_SLEEP = 5,
  CAT_JOINED = 6,
  ADD_SCORE = 7,
  TASK_COMPLETE = 8
}

public enum CAT_LIFE_EVENTS
{
    ATTACK_WIN = 0,
    ATTACK_LOSS = 1,
    LOW_FOOD = 2,
    LOW_SLEEP = 3,
    PLENTIFUL_FOOD = 4,
    PLENTIFUL_SLEEP = 5
}

public enum LoggingType
{
  Error = 0,
  Warning = 1,
  Log = 2,
  Command = 3
}

[System.Serializable]
public enum windowEnum{
    TASK = 0,
    NOTIFICATION = 1,
    CATS = 2
}

// Menu cameras
// This enum is matched with order of cameras on cameraMenuPosition's children
// DO NOT CHANGE ORDER
public enum MenuCameraPosition
{
  Main = 0,
  Options = 1,
  Credits = 2,
  Achievements = 3
}

// Defines which UI animations are being played
// Effects the movement of the camera behind the UI while animating
public enum TUT_INFO_ANIMATED_ITEM
{
    NONE = 0,
    TASK_INFO_ITEM,
    CAT_WINDOW_ITEM,
    OPTIONS_BUTTON_ITEM
}

public enum TUT_INFO_STATE
{
    /// <summary>
    /// NEW_GAME is the only state, and UITutorial maps it to its new-game item list.
    /// </summary>
    NEW_GAME
}
