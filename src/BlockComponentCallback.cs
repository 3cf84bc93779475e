using UnityEngine;

/// <summary>
/// Click handler that removes the clicked object.
/// </summary>
public class BlockComponentCallback : IComponentCallback
{	
	// Use this for initialization
	void Awake () {}
	
	
	/// <summary>
	/// Called when clicked
	/// </summary>
	public override bool Callback()
	{
		MonoBehaviour.print("Callback attached");
		Destroy(gameObject);
		return true;
	}
}
