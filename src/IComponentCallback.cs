using UnityEngine;

/// <summary>
/// Base class for clickable objects that react to the radial selector.
/// </summary>
public abstract class IComponentCallback : MonoBehaviour
{
	public SELECTOR_TYPE type;
	
	public abstract bool Callback(); //Return bool value is if other radial callbacks continue on mouse up
}
