using UnityEngine;

/// <summary>
/// One page of a tutorial: its picture. The page's title and text come from L10n by position.
/// </summary>
[System.Serializable]
public class TutorialInfoItem
{
	public Sprite sprite;
}
