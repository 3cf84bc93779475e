/*
 * Gives the version text for display, prefixed with "Lite" and a line break when a lite build is
 * detected.
 */
using UnityEngine;

public class GameVersionUtility : MonoBehaviour
{
	public string versionString;

    //True is lite, false is full
    public bool isLiteVersion = false;

    private static GameVersionUtility s_instance;

    public bool IsLiteVersion()
    {
        // Lite if a scene with this name can be loaded or the inspector flag is set.
        return Application.CanStreamedLevelBeLoaded("INCLUDE-IN-LITE-BUILD") || this.isLiteVersion;
    }

	public string GetVersionString()
    {
        if( IsLiteVersion() )
        {
            return string.Format("Lite\n{0}", versionString);
        }
        return versionString;
    }
}
