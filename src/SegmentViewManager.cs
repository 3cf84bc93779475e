using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks a countdown for each segment around the camera, hides a segment when its time runs out,
/// and destroys it once too many are tracked.
/// </summary>
public class SegmentViewManager : MonoBehaviour {

    //contants that changes all segements surrounfing
    private const float MAX_TIME = 10f;
    /// <summary>
    /// Above this many tracked segments, expired ones are destroyed instead of only hidden.
    /// </summary>
    private const int MAX_SEGMENTS = 40;


    //dictionary containing segment and timers
    private Dictionary<string, float> m_segmentTimers;
    /// <summary>
    /// Remembers whether a hide message was already sent for a segment, so the hide broadcast fires
    /// only once per expiry.
    /// </summary>
    private Dictionary<string, bool> m_hideMessageSent;
    //local access to map generator
    private MapGenerator generator;

    // Use this for initialization
    void Start()
    {
        // SegmentJustCreated may run before Start and create these first, so they are only created
        // if still null.
        if (m_segmentTimers == null)
            m_segmentTimers = new Dictionary<string, float>();

        if (m_hideMessageSent == null)
            m_hideMessageSent = new Dictionary<string, bool>();

        if (generator == null)
            generator = GameManager.s_MapGenerator;
    }

    void OnEnable()
    {
        Messenger<int, int>.AddListener("SegmentJustCreated", SegmentJustCreated);
    }

    void OnDisable()
    {
        Messenger<int, int>.RemoveListener("SegmentJustCreated", SegmentJustCreated);
    }

    void Update()
    {
        //get all the current keys for teh dictionary
        List<string> segmentNames = new List<string>(m_segmentTimers.Keys);
        // Iterating over a copy of the keys allows entries to be removed or updated inside the
        // loop.
        foreach(string key in segmentNames)
        {
            float value = m_segmentTimers[key];

            //reduce the segment timer
            value -= Time.deltaTime;

            //when timer goes below 0. current segment is classed "invisible"
            if (value <= 0f)
            {
                //get the vector coordinates of the current segment from the name
                Vector2 coords = generator.GetSegmentCoordsFromName(key);

                //check whether the size of the dictionary is over the max amount of segments
                if (segmentNames.Count > MAX_SEGMENTS)
                {
                    //send a message to destroy the segment
                    Messenger<int, int>.Broadcast("SegmentDestroy", (int)coords.x, (int)coords.y);

                    //remove it from the dicitonary now
                    m_segmentTimers.Remove(key);
                    m_hideMessageSent.Remove(key);
                }
                else
                {
                    //make the segment invisible
                    if(!m_hideMessageSent[key])
                    {
                        // Expired segments that are only hidden stay in the dictionary at zero or
                        // below and are checked again each frame.
                        Messenger<int, int>.Broadcast("SegmentBecameInvisible", (int)coords.x, (int)coords.y);
                       m_hideMessageSent[key] = true;   
                    }
                }
            }
            else
            {
                //else update the timer
                m_segmentTimers[key] = value;
            }
        }
    }

    /// <summary>
    /// Keeps any segments that are neighbouring the current segment whre the player is in. Used to increase timers
    /// </summary>
    /// <param name="segmentX">Segment x.</param>
    /// <param name="segmentZ">Segment z.</param>
    /// <param name="cameraState">Camera state.</param>
    public void KeepSegmentsSurrounding(double segmentX, double segmentZ, CAMERA_STATE cameraState)
    {    
        //check segments from west to east
        for(int i = (int)(segmentX - 2); i <= segmentX + 2; i++ )
        {
            //check segments from north to south
            for (int j = (int)(segmentZ - 1); j <= segmentZ + 1; j++)
            {
                //set the timer back to MAX
                string name = generator.SegmentName(i, j);

                //check whether the dictionary doesnt have a key value of that name
                //this segment is new, segment creation is imminent
                if(!m_segmentTimers.ContainsKey(name) || (m_hideMessageSent.ContainsKey(name) && m_hideMessageSent[name]))
                {
                    // Visible is broadcast for segments not yet tracked and for segments that were
                    // hidden.
                    Messenger<int, int>.Broadcast("SegmentBecameVisible", i, j);
                }

                // Any segment in range gets its full time back, which postpones hiding.
                m_segmentTimers[name] = MAX_TIME;
                //reset the message flag - now that segment is visible again
                m_hideMessageSent[name] = false;
            }
        }
    }

    /// <summary>
    /// When a new segment is created, a function is called to add the newly created segment to the dictionary
    /// </summary>
    /// <param name="segmentX">Segment x.</param>
    /// <param name="segmentZ">Segment z.</param>
    private void SegmentJustCreated(int segmentX, int segmentZ)
    {
        // This same lazy creation is repeated from Start because the message can arrive before
        // Start has run.
        if (m_segmentTimers == null)
            m_segmentTimers = new Dictionary<string, float>();

        if (m_hideMessageSent == null)
            m_hideMessageSent = new Dictionary<string, bool>();

        if (generator == null)
            generator = GameManager.s_MapGenerator;

        //get the current segment name
        string currentSegement = generator.SegmentName(segmentX, segmentZ);

        //add it plus the timer to the dictionary
        m_segmentTimers[currentSegement] = MAX_TIME;
        m_hideMessageSent[currentSegement] = false;
    }
}
