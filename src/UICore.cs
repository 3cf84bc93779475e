using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the UI scripts. OpenWindow toggles the window: a closed one opens, an open one closes
/// (UIHud closes its managed windows by calling it on the open ones).
/// </summary>
public class UICore : MonoBehaviour
{
	public virtual void OpenWindow()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}

	/// <summary>
	/// Plays an animator state from its start and waits until it has run once.
	/// </summary>
	protected IEnumerator PlayUIAnimation(Animator animator, string stateName)
	{
		animator.Play(stateName);
		yield return null;
		while (animator.GetCurrentAnimatorStateInfo(0).IsName(stateName) && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}
	}
}
