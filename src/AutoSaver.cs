/*
 * Saves the game each time saveIntervalSeconds of frame time have accumulated. Each save
 * broadcasts a show-icon message, and a hide message follows a little over three seconds later.
 */
using UnityEngine;

public class AutoSaver : MonoBehaviour {
    private const int MIN_SECONDS = 15;
    private const int ICON_SHOW_TIME = 3;

    public int saveIntervalSeconds;

    private float timeElapsed;
    private bool saved;

    public AutoSaver() { }

    void Awake() {
        timeElapsed = 0;

        if(saveIntervalSeconds < 0) {
            Debug.LogError( string.Format( "[AutoSaver.cs] Save interval is less then zero. The save period should be over {0} seconds.", MIN_SECONDS ) );
        }
    }

    void Update() {
        // An interval under 15 seconds turns saving off entirely and logs a warning on every
        // frame.
        if(saveIntervalSeconds < MIN_SECONDS) {
            Debug.LogWarning( "[AutoSaver.cs] Save interval too short, consider increasing it." );
        } else {

            timeElapsed += Time.deltaTime;

            if(timeElapsed > saveIntervalSeconds) {
                Debug.Log( "[AutoSaver.cs] Saving..." );

                Messenger.Broadcast("ShowAutoSaveIcon");
                SaveFile.Instance.Save();
                timeElapsed = 0;
                saved = true;
            }

            // The timer restarts at each save, so this fires about three seconds after it; saved
            // keeps the hide broadcast to one per save.
            if(timeElapsed > ICON_SHOW_TIME && saved) {
                Messenger.Broadcast("HideAutoSaveIcon");
                saved = false;
            }
        }
    }
}
