/*
 * Keeps inactive, ready-made GameObjects grouped by prefab name so callers can reuse them instead
 * of instantiating. Start builds a hidden root under the main scene root and pre-fills the pool
 * from the inspector list. AddObjectToPool deactivates objects and parks them there, and
 * GetObjectFromPool hands one back or falls back to a fresh instance. The dictionary and root are
 * static, so both static methods depend on Start having run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectManager : MonoBehaviour {
    /// <summary>
    /// Inspector entry: a template and how many copies Start creates up front.
    /// </summary>
    [System.Serializable]
    public class PooledObject
    {
        public GameObject m_template;
        public int m_initialCount;

        public PooledObject(GameObject template, int initialCount)
        {
            m_template = template;
            m_initialCount = initialCount;
        }
    }

    private static Dictionary<string, List<GameObject>> m_pooledObjects;

    public PooledObject[] m_uniqueObjectsInPool;

    private static GameObject m_poolRoot;
	// Use this for initialization
	private void Start () {
	    m_poolRoot = new GameObject();
	    m_poolRoot.transform.parent = GameManager.s_MainSceneRoot.transform;
	    m_poolRoot.name = "_ObjectPool";
        // Recreated on every Start, so objects pooled by an earlier instance are no longer
        // reachable through it.
        m_pooledObjects = new Dictionary<string,List<GameObject>>();
	    PoolBuildings();    
	}

    public void PoolBuildings()
    {
        Debug.Log("Pooling GameObjects...");
        foreach (PooledObject poolEntry in m_uniqueObjectsInPool)
        {
            for (int i = 0; i < poolEntry.m_initialCount; ++i)
            {
                // Instances come out named "Template(Clone)"; AddObjectToPool trims that so they
                // share the template's key.
                GameObject g = (GameObject)GameObject.Instantiate(poolEntry.m_template);
                AddObjectToPool(g);
            }
        }
        Debug.Log("Done.");
    }
	
    public static void AddObjectToPool(GameObject g)
    {
        string prefabName = g.name;
        // Trims the suffix so an instance keys like its template: "House(Clone)" becomes "House",
        // matching obj.name in GetObjectFromPool.
        if(g.name.Contains("(Clone)"))
        {
            g.name = g.name.Split('(')[0];
            prefabName = g.name;
        }
        if (!m_pooledObjects.ContainsKey(prefabName))
            {
                m_pooledObjects[prefabName] = new List<GameObject>();
            }
        
            g.transform.parent = m_poolRoot.transform;
            // Parked objects are inactive and parented to the pool root until handed out.
            g.SetActive(false);
            m_pooledObjects[prefabName].Add(g);
    }

    // Get a building from pool. If there is no object, create a new one
    public static GameObject GetObjectFromPool(GameObject obj)
    {
        string prefabName = obj.name;
        if (!m_pooledObjects.ContainsKey(prefabName) || m_pooledObjects[prefabName].Count == 0)
        {
            // The new instance is not added to the pool; it joins once the caller returns it
            // through AddObjectToPool.
            return (GameObject)GameObject.Instantiate(obj);
        }

        else
        {
            // Takes the oldest entry; the object is reactivated but still parented to the pool
            // root, so callers reposition and reparent it themselves.
            GameObject g = m_pooledObjects[prefabName][0];
            m_pooledObjects[prefabName].RemoveAt(0);
            g.SetActive(true);
            return g;
        }
    }
}
