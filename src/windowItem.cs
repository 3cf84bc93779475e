using UnityEngine;

/// <summary>
/// A window UIHud manages: its type, its root object (open while active) and the UICore that
/// toggles it.
/// </summary>
[System.Serializable]
public class windowItem
{
	public windowEnum type;
	public GameObject window;
	public UICore component;
}
