/*
 * Tag names as string constants; each must match a tag defined in the Unity project to be usable.
 */
using UnityEngine;

public class Tags {
	
	public const string UNTAGGED = "Untagged";
	public const string SELECTABLE = "Selectable";
	public const string ROAD = "Road";
	public const string CAT = "Cat";
	public const string VISUAL_AID = "VisualAid";
	public const string ENEMY = "Enemy";
	public const string UI_ELEMENT_IGNORE_CHECK = "UIElementIgnoreCheck";
}
