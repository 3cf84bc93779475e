using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One segment of the city: its root object, the pooled objects placed under it, and for a locked
/// segment its cloud, lock material and unlock widget, or for an unlocked one the barricades on
/// the road exits that face locked neighbours. The segment object outlives its children, so a
/// segment that was hidden or destroyed is rebuilt under the same root.
/// </summary>
public class MapSegment {

	public static GameObject[] BarricadeResources;

	/// <summary>
	/// The cell, counted along an edge, where the roads of every layout leave a segment.
	/// </summary>
	static int s_exitCell = 7;

	// Neighbour offsets in x and z for the exits: west, east, south, north.
	static readonly int[] s_exitX = { -1, 1, 0, 0 };
	static readonly int[] s_exitZ = { 0, 0, -1, 1 };

	GameObject m_root;
	int m_x;
	int m_z;
	int m_size;
	UISegmentUnlockItem m_widget;
	GameObject m_cloud;
	List<GameObject> m_children = new List<GameObject>();
	GameObject[] m_barricades = new GameObject[4];
	List<KeyValuePair<Renderer, Material>> m_lockedRenderers = new List<KeyValuePair<Renderer, Material>>();

	/// <summary>
	/// All road layouts meet at the middle cell of each edge, so the exits follow from the size.
	/// </summary>
	public static void SetSegmentSize(int segmentSize) {
		s_exitCell = segmentSize / 2;
	}

	/// <summary>
	/// The widget, when there is one, is put under the root with its prefab position taken as an
	/// offset from the segment centre.
	/// </summary>
	public MapSegment(GameObject root, int x, int z, int size, UISegmentUnlockItem widget) {
		m_root = root;
		m_x = x;
		m_z = z;
		m_size = size;
		m_widget = widget;

		if (m_widget != null) {
			m_widget.transform.position += root.transform.position;
			m_widget.transform.parent = root.transform;
		}
	}

	public GameObject Root {
		get { return m_root; }
	}

	/// <summary>
	/// The objects placed by the map generator; zero once the segment was hidden or destroyed.
	/// </summary>
	public int ChildCount {
		get { return m_children.Count; }
	}

	/// <summary>
	/// Parents the object under the root, keeping its world position.
	/// </summary>
	public void AddChild(GameObject child) {
		child.transform.parent = m_root.transform;
		m_children.Add(child);
	}

	/// <summary>
	/// A widget destroyed by its purchase counts as null and is skipped.
	/// </summary>
	public void Activate() {
		m_root.SetActive(true);
		if (m_widget != null) {
			m_widget.Activate();
		}
	}

	/// <summary>
	/// Hides the segment and gives its children, cloud and barricades back to the pool, with their
	/// own materials, so the next visit rebuilds it.
	/// </summary>
	public void Deinstantiate() {
		Clear(true);
	}

	/// <summary>
	/// Like Deinstantiate, but the objects are destroyed instead of pooled. The root and widget
	/// stay, so a later visit rebuilds the segment.
	/// </summary>
	public void Destroy() {
		Clear(false);
	}

	/// <summary>
	/// Gives every renderer of the children the lock material, remembering its own.
	/// </summary>
	public void Lock(Material lockMaterial) {
		foreach (GameObject child in m_children) {
			foreach (Renderer childRenderer in child.GetComponentsInChildren<Renderer>(true)) {
				m_lockedRenderers.Add(new KeyValuePair<Renderer, Material>(childRenderer, childRenderer.sharedMaterial));
				childRenderer.sharedMaterial = lockMaterial;
			}
		}
	}

	/// <summary>
	/// Puts the children's own materials back and returns the cloud to the pool.
	/// </summary>
	public void Unlock() {
		RestoreMaterials();
		if (m_cloud != null) {
			GameObjectManager.AddObjectToPool(m_cloud);
			m_cloud = null;
		}
	}

	public void SetCloud(GameObject cloud) {
		m_cloud = cloud;
	}

	/// <summary>
	/// Closes each road exit whose neighbour is locked with a barricade across the road on this
	/// segment's edge cell. An exit that already has one is left as it is.
	/// </summary>
	public void PlaceBarricades() {
		for (int exit = 0; exit < m_barricades.Length; exit++) {
			if (m_barricades[exit] == null && !SaveFile.Instance.IsSegmentUnlocked(m_x + s_exitX[exit], m_z + s_exitZ[exit])) {
				GameObject barricade = GameObjectManager.GetObjectFromPool(BarricadeResources[Random.Range(0, BarricadeResources.Length)]);
				// The edge cell is the first or last of the segment on the exit's axis, and the
				// middle one on the other.
				int i = s_exitX[exit] == 0 ? s_exitCell : (s_exitX[exit] < 0 ? 0 : m_size - 1);
				int j = s_exitZ[exit] == 0 ? s_exitCell : (s_exitZ[exit] < 0 ? 0 : m_size - 1);

				barricade.transform.position = new Vector3(m_x * m_size + i, 0, m_z * m_size + j);
				// Roads to the west and east run along x, so their barricades are turned a quarter.
				barricade.transform.rotation = Quaternion.Euler(new Vector3(0, s_exitX[exit] == 0 ? 0 : 90, 0));
				barricade.transform.parent = m_root.transform;
				m_barricades[exit] = barricade;
			}
		}
	}

	/// <summary>
	/// Returns the barricade facing segment (x, z) to the pool. A diagonal neighbour shares no exit,
	/// so nothing changes for it.
	/// </summary>
	public void RemoveBarricades(int x, int z) {
		for (int exit = 0; exit < m_barricades.Length; exit++) {
			if (m_barricades[exit] != null && m_x + s_exitX[exit] == x && m_z + s_exitZ[exit] == z) {
				GameObjectManager.AddObjectToPool(m_barricades[exit]);
				m_barricades[exit] = null;
			}
		}
	}

	/// <summary>
	/// In Unity this would merge the children's meshes to save draw calls. The engine stand-in
	/// draws nothing and has no meshes, so here it leaves the children as they are: they stay
	/// separate objects that Lock, Deinstantiate and the pool work on one by one.
	/// </summary>
	public void CombineMeshes() {
	}

	void RestoreMaterials() {
		foreach (KeyValuePair<Renderer, Material> locked in m_lockedRenderers) {
			if (locked.Key != null) {
				locked.Key.sharedMaterial = locked.Value;
			}
		}
		m_lockedRenderers.Clear();
	}

	/// <summary>
	/// Removes every object the segment placed, pooling or destroying it, then hides the root and
	/// the widget.
	/// </summary>
	void Clear(bool pool) {
		RestoreMaterials();

		List<GameObject> placed = new List<GameObject>(m_children);
		placed.Add(m_cloud);
		placed.AddRange(m_barricades);

		foreach (GameObject placedObject in placed) {
			if (placedObject != null) {
				if (pool) {
					GameObjectManager.AddObjectToPool(placedObject);
				} else {
					Object.Destroy(placedObject);
				}
			}
		}

		m_children.Clear();
		m_cloud = null;
		m_barricades = new GameObject[4];

		m_root.SetActive(false);
		if (m_widget != null) {
			m_widget.Deactivate();
		}
	}
}
