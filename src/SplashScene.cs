/*
 * Runs the splash screen: once the base load finishes it waits three seconds, then opens the Menu
 * and Messaging scenes. Closing only runs the base close.
 */
using UnityEngine;
using System.Collections;

public class SplashScene : SceneRoot
{
    public Animator splashScreenAnimator;

    private SceneManager m_sceneManager;

    /// <summary>
    /// Scene Load
    /// </summary>
    /// <param name="Loaded">Loaded.</param>
    public override IEnumerator SceneLoad(UnityEngine.Events.UnityAction<string> Loaded)
    {
        yield return StartCoroutine(base.SceneLoad(Loaded));

        yield return new WaitForSeconds(3f);
        // The Splash scene is not closed directly here; closing it is left to the callback handed
        // to OpenScene.
        SceneManager.OpenScene(() => SceneManager.CloseScene(null, SCENES.Splash), false, SCENES.Menu, SCENES.Messaging);
    }

    /// <summary>
    /// Scene Close
    /// </summary>
    /// <param name="Closed">Closed.</param>
    public override IEnumerator SceneClose(UnityEngine.Events.UnityAction<string> Closed)
    {
        yield return StartCoroutine(base.SceneClose(Closed));
    }
}
