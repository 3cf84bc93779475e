/*
 * Generates a city map as square segments of segmentSize by segmentSize grid cells. Each segment
 * is keyed by its integer coordinates and built from pooled prefabs parented under a MapSegment.
 * LoadMap must run first: it fills the prefab tables and the segment dictionary and sets the
 * loaded flag that every message handler checks. GenerateSegment reseeds Unity's Random from noise
 * of the segment coordinates and fills a cell grid from a road layout. It then places parks, marks
 * shop cells beside roads and instantiates buildings, shops, rooftop items, and either barricades
 * or a cloud and lock. Road cells are written once to the save file, and shop placement later
 * flags those records.
 */
using UnityEngine;
using System.Collections.Generic;


public class MapGenerator : MonoBehaviour {


	/// <summary>
	/// Counts unlocked segments. SegmentUnlocked adds one per unlock and compares the total against
	/// 3 for the third-segment task.
	/// </summary>
	public int segmentCount = 1;
	/// <summary>
	/// Cells per segment side. It sizes the cell grid, sets the segment's world pitch and is handed
	/// to MapSegment in Start.
	/// </summary>
	public int segmentSize;
	/// <summary>
	/// Percent chance, per candidate spot, that a park is placed. LoadMap clamps it to 0..100.
	/// </summary>
	public int parkChance;

	public Material lockMaterial;

	public GameObject[] roads;
	public GameObject[] fillerBuildings;
	public GameObject[] poiBuildings;
	public GameObject[] mediumBuildings;
	public GameObject[] largeBuildings;
	public GameObject[] laundrettes;
	public GameObject[] pizzerias;
	public GameObject[] foodStores;
	public GameObject[] parks;
	public GameObject[] warehouses;
	public GameObject[] rooftopItems;
	public GameObject[] barricades;
	public GameObject[] clouds;

    public GameObject UISegmentUnlockPrefab;

	public bool combineMeshes = false;

	// Use this for initialization
	public void Start () {
		// MapSegment must receive the barricade prefabs and segment size before any segment is
		// built, because PlaceBarricades and the MapSegment constructor run during generation.
		MapSegment.BarricadeResources = barricades;
		MapSegment.SetSegmentSize(segmentSize);

        // Only need to load if this is the server
        if (GameObject.Find("Client") == null)
        {
		    SaveFile.Instance.Load();
        }
	}

	/// <summary>
	/// Indexed by BUILDING_SET: large, medium, then filler prefabs. The filler slot doubles as the
	/// passiveless set.
	/// </summary>
	GameObject[][] m_buildings;
	/// <summary>
	/// Indexed by SHOP_SET. The last slot reuses fillerBuildings as the fallback shop.
	/// </summary>
	GameObject[][] m_shops;
	/// <summary>
	/// Cumulative upper bounds for a 0..100 roll, one per m_shops entry. The first bound the roll
	/// does not exceed picks the shop set.
	/// </summary>
	int[] m_shopWeights;

	/// <summary>
	/// Message handlers do nothing until LoadMap has built the tables and the dictionary.
	/// </summary>
	bool m_mapLoaded = false;
	GameObject m_sceneRoot;

    /// <summary>
    /// Keyed by SegmentName. Entries stay after a segment is deinstantiated, so GenerateSegment can
    /// reuse the same root later.
    /// </summary>
    private Dictionary<string,MapSegment> m_segmentRootReferences;

    /// <summary>
    /// Values index m_buildings, so the order must match the array built in LoadMap.
    /// </summary>
    enum BUILDING_SET {
        SKYSCRAPER = 0,
        APARTMENT,
        PASSIVELESS_BUILDING
    }

    /// <summary>
    /// Values index m_shops and m_shopWeights in LoadMap's order.
    /// </summary>
    enum SHOP_SET {
        PIZZERIA = 0,
        LAUNDRETTE,
        FOOD_STORE,
        HUMAN_POI,
        PASSIVELESS_BUILDING
    }

    enum PARK_SET {
        PARK = 0
    }

    /// <summary>
    /// Cell kinds for a segment grid. BUILDINGS is 0, so every cell a new grid does not set starts
    /// as a building. NONE marks cells covered by a multi-cell object anchored at another cell.
    /// </summary>
    enum WORLD_SET {
        BUILDINGS = 0,
        SHOPS,
        PARK,
        ROAD,
        WAREHOUSE,
        NONE
    }

	public void LoadMap(bool newGame) {
		m_sceneRoot = gameObject;

        // Rebuilt on every LoadMap call from the inspector arrays, so later changes to those
        // arrays are picked up only on the next load.
        m_buildings = new GameObject[][] { largeBuildings, mediumBuildings, fillerBuildings };
        m_shops = new GameObject[][] { pizzerias, laundrettes, foodStores, poiBuildings, fillerBuildings };
        // With a roll of 0..100 inclusive, these give 11 of 101 outcomes to pizzerias (0..10), 20
        // to laundrettes, 10 to food stores, 40 to POI buildings and 20 to fillers.
        m_shopWeights = new int[] { 10, 30, 40, 80, 100 };

		parkChance = parkChance > 100? 100 : parkChance;
		parkChance = parkChance < 0? 0 : parkChance;

		// A fresh dictionary forgets any segments built by an earlier load.
		m_segmentRootReferences = new Dictionary<string,MapSegment>();

		// Only a new game builds the 3x3 block around the origin here. Otherwise segments appear
		// as SegmentBecameVisible messages arrive, once m_mapLoaded is set.
		if (newGame) {
			for (int i = -1; i <= 1; i++) {
				for (int j = -1; j <= 1; j++) {
					GenerateSegment(i, j, SaveFile.Instance.IsSegmentUnlocked(i,j));
                    Messenger<int,int>.Broadcast("SegmentJustCreated", i, j);
				}
			}
		}
		m_mapLoaded = true;
	}

	void OnEnable() {
		Messenger<int,int>.AddListener("SegmentUnlocked", SegmentUnlocked);
		Messenger<int,int>.AddListener("SegmentBecameVisible", SegmentBecameVisible);
		Messenger<int,int>.AddListener("SegmentBecameInvisible", SegmentBecameInvisible);
        Messenger<int, int>.AddListener("SegmentDestroy", SegmentDestroy);
		Messenger.AddListener("TaskE3rdSegment", EnableTask3rdSegment);
	}

	void OnDisable() {
		Messenger<int,int>.RemoveListener("SegmentUnlocked", SegmentUnlocked);
		Messenger<int,int>.RemoveListener("SegmentBecameVisible", SegmentBecameVisible);
		Messenger<int,int>.RemoveListener("SegmentBecameInvisible", SegmentBecameInvisible);
        Messenger<int, int>.RemoveListener("SegmentDestroy", SegmentDestroy);
		// EnableTask3rdSegment already removes this listener when it fires, so removing it again
		// is skipped once the flag is set.
		if (!m_sendTask3rdSegment) {
			Messenger.RemoveListener("TaskE3rdSegment", EnableTask3rdSegment);
		}
	}
    
	/// <summary>
	/// Arms the third-segment task check in SegmentUnlocked. It unsubscribes after the first
	/// message, so later messages have no effect.
	/// </summary>
	void EnableTask3rdSegment() {
		m_sendTask3rdSegment = true;
		Messenger.RemoveListener("TaskE3rdSegment", EnableTask3rdSegment);
	}

	/// <summary>
	/// Scales noise in -1..1 to the int range. A noise value of 0.5 gives 1073741823, so the same
	/// coordinates always reseed Random to the same value.
	/// </summary>
	int SegmentSeed(double segmentX, double segmentZ) {
		// get a double from -1 and 1, then turn it to ints in range of -2147483648 and 2147483647
		return (int)(SimplexNoise.noise(segmentX, segmentZ) * int.MaxValue);
	}

	/// <summary>
	/// Builds or reactivates the segment at the given coordinates. Unity's Random is reseeded from
	/// the coordinates before any random pick, so the random choices made during generation repeat
	/// for that segment.
	/// </summary>
	void GenerateSegment(double segmentX, double segmentZ, bool unlocked) {
		double worldSeed = SaveFile.Instance.Seed;
		string segmentName = SegmentName(segmentX, segmentZ);

        MapSegment segmentRoot;
		if (m_segmentRootReferences.ContainsKey (segmentName)) {
			segmentRoot = m_segmentRootReferences[segmentName];
			// A stored segment that still has children is already built and only needs
			// reactivating. One with zero children falls through and is refilled under the same
			// root.
			if (segmentRoot != null) {
				segmentRoot.Activate();
				if (segmentRoot.ChildCount > 0) {
					return;
				}
			}
		} else {
			UISegmentUnlockItem segmentWidget = null;
			// Locked segments get an unlock widget whose tier grows with distance from the origin,
			// via TierFromSegment.
			if (!unlocked) {
                //Create the unlock widget
                GameObject unlockWidget = Instantiate(UISegmentUnlockPrefab) as GameObject;
                segmentWidget = unlockWidget.GetComponent<UISegmentUnlockItem>();
                segmentWidget.Init(TierFromSegment((int)segmentX, (int)segmentZ), (int)segmentX, (int)segmentZ);
			}
	        //Create new Segment
	        GameObject newSegmentRoot = new GameObject();
			newSegmentRoot.name = SegmentName(segmentX, segmentZ);
	        newSegmentRoot.transform.parent = m_sceneRoot.transform;
	        // Centres the root on the segment. With segmentSize 15 and segmentX 1, x is 15 + 7.5 =
	        // 22.5.
	        newSegmentRoot.transform.position = new Vector3 ((float) (segmentX * segmentSize) + (segmentSize/2f), 0, (float) (segmentZ * segmentSize) + (segmentSize/2f));
	        segmentRoot = new MapSegment(newSegmentRoot, (int) segmentX, (int) segmentZ, segmentSize, segmentWidget);

			m_segmentRootReferences[segmentName] = segmentRoot;
        }
		
        // Rows start unset and are created in the loop below. Any cell the road layout leaves at 0
        // stays BUILDINGS.
        WORLD_SET[][] worldSet = new WORLD_SET[segmentSize][];
        // Must run before PlacePark and InstantiateTerrain, whose Random.Range calls then follow
        // this seed.
        Random.seed = SegmentSeed(segmentX, segmentZ);

        int[,] tempRoadArray = SegmentRoadArrays.GrabRandomSegmentFromSet(segmentX, segmentZ, worldSeed);
        // The road tiles are saved once per segment, in world cells; a rebuild or a loaded save
        // already holds them.
        bool saveRoads = GameManager.GetRoadCoordsInSegment((int)segmentX, (int)segmentZ).Count == 0;

        // Then create a 2D array for what's going to be in the world
        for (int i = 0; i < segmentSize; i++) {
            worldSet[i] = new WORLD_SET[segmentSize];
            for (int j = 0; j < segmentSize; j++) {
                // Any nonzero value in the road layout counts as road.
                if (tempRoadArray[i, j] != 0) {
                    worldSet[i][j] = WORLD_SET.ROAD;
                    if (saveRoads) {
                        // Road cells on the segment's edge are exits; the others are safe spawns.
                        bool edge = i == 0 || j == 0 || i == segmentSize - 1 || j == segmentSize - 1;
                        SaveFile.Instance.roadCoordinates.Add(new RoadCoords {
                            roadCoords = new Vector2((float)(segmentX * segmentSize) + i, (float)(segmentZ * segmentSize) + j),
                            segmentIdentifier = new Vector2((float)segmentX, (float)segmentZ),
                            unlocked = unlocked, exitPoint = edge, safeSpawn = !edge });
                    }
                }
            }
        }

        // Next, place parks on free blocks by chance
        PlacePark(segmentRoot, worldSet, (int)segmentX, (int)segmentZ, unlocked);

        // Then see where shops fit
        MarkShopLocations(worldSet);

        // Then instantiate everything
        InstantiateTerrain(segmentRoot, worldSet, (int)segmentX, (int)segmentZ, unlocked);
        // Activates a newly created root as well as a reused one.
        segmentRoot.Activate();
	}

	// Pretty much where the noise comes into play
	int PickBuildingIndexFromSet(double x, double z, int setLength) {
        // Building choice comes from world-space noise sampled at x/20 and z/20 with the save seed
        // as the middle coordinate, not from Random. The same cell therefore gets the same set no
        // matter when it is generated.
        double height = SimplexNoise.noise(x / 20, SaveFile.Instance.Seed, z / 20);
        // With setLength 3, height 0.5 gives floor(1.5) = 1 (APARTMENT) and height 0.9 gives 2.
        int choice = (int) (Mathf.Floor((float)height * setLength));

        // Negative noise maps to the last set. For example, height -0.2 gives floor(-0.6) = -1,
        // which becomes 2 (PASSIVELESS_BUILDING).
        return choice < 0? setLength - 1 : choice;
    }

    /// <summary>
    /// Slides a park footprint over the grid. In each row i, only the first free spot tried (the
    /// break exits the j loop) gets a park roll.
    /// </summary>
    void PlacePark(MapSegment segmentRoot, WORLD_SET[][] segmentSet, double segmentX, double segmentZ, bool unlocked) {
        int x = 0;
        int z = 0;
        int availableTally = 0;

        // Every park prefab is assumed to share the first park's footprint.
        Vector3 parkDimensions = GetBuildingDimensions(parks[0]);

        for (int i = 0; i < segmentSize - parkDimensions.x; i++) {
            for (int j = 0; j < segmentSize - parkDimensions.z; j++) {
                // Drawn for every candidate, used or not, so it advances the seeded Random
                // sequence on each step.
                int parkIndex = Random.Range(0, parks.Length);

                // First check to see if the area is free and not a road
                availableTally = 0;
                for (int m = 0; m < parkDimensions.x; m++) {
                    for (int l = 0; l < parkDimensions.z; l++) {
                        // A cell is free only if it is still BUILDINGS or SHOPS. Roads, park
                        // anchors and cells already claimed by a footprint block the park.
                        if (segmentSet[i + m][j + l] != WORLD_SET.ROAD && segmentSet[i + m][j + l] != WORLD_SET.PARK && segmentSet[i + m][j + l] != WORLD_SET.NONE) {
                            availableTally++;
                        }
                    }
                }

                if (availableTally == (parkDimensions.x * parkDimensions.z)) {
                    x = i;
                    z = j;
                
                    // The roll is 0..100, so with parkChance 100 a roll of 100 still places no
                    // park.
                    if (Random.Range(0, 101) < parkChance) {
                        for (int m = x; m < x + parkDimensions.x; m++) {
                            for (int l = z; l < z + parkDimensions.z; l++) {
                                // The whole footprint becomes NONE so later passes skip it. The
                                // anchor cell is then set to PARK, and InstantiateTerrain does not
                                // instantiate PARK cells again.
                                segmentSet[m][l] = WORLD_SET.NONE;
                            }
                        }
                        segmentSet[x][z] = WORLD_SET.PARK;
                        Color parkColour = Color.white;
                        if (!unlocked) {
                            parkColour = Color.grey;
                        }
                        // And finally instantiate the park! (Position of bottom left corner, then adjust for pivot point).
                        InstantiateBlock(segmentRoot, (float)(segmentX * segmentSize) + x, (float)(segmentZ * segmentSize) + z, parks[parkIndex], parkColour, Vector3.zero);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Tries to claim a warehouse footprint anchored at cell (i, j). It returns the chosen prefab
    /// after marking the grid, or null if the footprint does not fit.
    /// </summary>
    GameObject MarkWarehouse(WORLD_SET[][] segmentSet, double xPosition, double zPosition, int i, int j) {
        bool fit = true;
        int warehouseIndex = Random.Range(0, warehouses.Length);
        // The footprint comes from the prefab's renderer bounds, not from BuildingSizeComponent.
        // Each axis is truncated and then 1 is added, so a width of 2.6 becomes 3.
        Vector3 warehouseSize = warehouses[warehouseIndex].renderer.bounds.size;
        warehouseSize.x = (int)warehouseSize.x + 1;
        warehouseSize.y = (int)warehouseSize.y + 1;
        warehouseSize.z = (int)warehouseSize.z + 1;

        if (i < segmentSize - warehouseSize.x && j < segmentSize - warehouseSize.z) {
            for (int m = i; m < i + warehouseSize.x; m++) {
                for (int n = j; n < j + warehouseSize.z; n++) {
                    // Every BUILDINGS cell in the footprint must itself have noise that picks
                    // PASSIVELESS_BUILDING. Otherwise the warehouse would take over a spot meant
                    // for a larger building.
                    if (segmentSet[m][n] == WORLD_SET.ROAD || (segmentSet[m][n] == WORLD_SET.BUILDINGS && PickBuildingIndexFromSet(xPosition + m - i, zPosition + n - j, m_buildings.Length) != (int)BUILDING_SET.PASSIVELESS_BUILDING) ||
                        segmentSet[m][n] == WORLD_SET.NONE ) {
                        fit = false; break;
                    }
                }
            }

            if (fit) {
                for (int m = i; m < i + warehouseSize.x; m++) {
                    for (int n = j; n < j + warehouseSize.z; n++) {
                        segmentSet[m][n] = WORLD_SET.NONE;
                    }
                }

                segmentSet[i][j] = WORLD_SET.WAREHOUSE;
                return warehouses[warehouseIndex];
            }
        }

        return null;
    }

    /*
	 * A shop is created by first checking if a road exists. Then, the free cells directly beside it are marked as shops.
	 */
	void MarkShopLocations(WORLD_SET[][] segmentSet) {
	    for (int i = 1; i < segmentSize - 1; i++) {
	        for (int j = 1; j < segmentSize - 1; j++) {
	            if (segmentSet[i][j] == WORLD_SET.ROAD) {
	                for (int m = -1; m <= 1; m++) {
	                    for (int n = -1; n <= 1; n++) {
                            // Keeps only the four edge neighbours: equal absolute offsets are
                            // either the centre or a diagonal.
                            if (Mathf.Abs(m) != Mathf.Abs(n))
                            {
                                if (segmentSet[i + m][j + n] != WORLD_SET.ROAD && segmentSet[i+m][j+n] != WORLD_SET.PARK && segmentSet[i+m][j+n] != WORLD_SET.NONE) {
                                    segmentSet[i + m][j + n] = WORLD_SET.SHOPS;
                                }
                            }
	                    }
	                }
	            }
	        }
	    }
	}

    /// <summary>
    /// Looks up rotation permissions in the prefab's BuildingSizeComponent. Without the component,
    /// or for any angle other than 0, 90, 180 or 270 after the modulo, the answer is false. C# %
    /// keeps the sign, so -90 stays -90 and returns false.
    /// </summary>
    public bool CanRotateBuilding(GameObject building, float yRotation) {
        BuildingSizeComponent buildingData = building.GetComponent<BuildingSizeComponent>();

        if (buildingData != null) {
            yRotation = yRotation % 360;

            if (yRotation == 90 || yRotation == 270) {
                return buildingData.canRotateQuarter;
            }
            else if (yRotation == 0 || yRotation == 180) {
                return buildingData.canRotateHalf;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the footprint in cells as (x, 0, z). A missing component logs an error and yields
    /// zero size, which CanBuildingFit then rejects.
    /// </summary>
    Vector3 GetBuildingDimensions(GameObject building) {
        if (building != null) {
            BuildingSizeComponent buildingData = building.GetComponent<BuildingSizeComponent>();
            Vector3 buildingDimensions = Vector3.zero;

            if (buildingData != null) {
                buildingDimensions.x = buildingData.x;
                buildingDimensions.z = buildingData.z;
            }
            else {
                Debug.LogError("[MapGenerator.cs] Building " + building.name + " should have a BuildingSize Component attached!");
            }

            return buildingDimensions;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Requires the footprint to end before the last row and column and to start after row 0. The
    /// cell at (i-1, j+1) must not hold the same type, which stops like buildings from being
    /// anchored diagonally next to each other. For example, with size 15, a 2x2 at i = 12 fails
    /// because 14 &lt; 14 is false.
    /// </summary>
    bool CanBuildingFit(WORLD_SET[][] segmentSet, Vector3 buildingDimensions, WORLD_SET typeSet,  int i, int j) {
        int availableTally = 0;
        if (i + buildingDimensions.x < segmentSize - 1 && j + buildingDimensions.z < segmentSize - 1 && i > 0 &&
            segmentSet[i - 1][j + 1] != typeSet) {

            for (int m = 0; m < buildingDimensions.x; m++) {
                for (int n = 0; n < buildingDimensions.z; n++) {
                    if (segmentSet[i + m][j + n] != WORLD_SET.ROAD && segmentSet[i + m][j + n] != WORLD_SET.NONE && segmentSet[i + m][j + n] != WORLD_SET.PARK) {
                        availableTally++;
                    }
                }
            }
            // The tally > 0 check rejects zero-size footprints, whose empty loop would otherwise
            // match 0 == 0.
            return availableTally == (buildingDimensions.x * buildingDimensions.z) && availableTally > 0;
        }
        return false;
    }

    /// <summary>
    /// Blanks the footprint to NONE and keeps the type only at anchor (i, j). Because
    /// InstantiateTerrain scans i and j upward, the blanked cells it has not reached yet are
    /// skipped.
    /// </summary>
    void SetBuildingInWorld(WORLD_SET[][] segmentSet, Vector3 buildingDimensions, WORLD_SET setType, int i, int j) {
        for (int m = 0; m < buildingDimensions.x; m++) {
            for (int n = 0; n < buildingDimensions.z; n++) {
                segmentSet[i+m][j+n] = WORLD_SET.NONE;
            }
        }
        segmentSet[i][j] = setType;
    }

    /// <summary>
    /// Picks the building for a BUILDINGS cell during instantiation and may claim neighbouring
    /// cells in the grid as it does.
    /// </summary>
    GameObject MarkBuilding(WORLD_SET[][] segmentSet, double xPosition, double zPosition, int i, int j) {
        GameObject building = null;
        int buildingIndex = PickBuildingIndexFromSet(xPosition, zPosition, m_buildings.Length);
        int innerBuildingIndex = Random.Range(0,m_buildings[buildingIndex].Length);
        Vector3 buildingDimensions = GetBuildingDimensions(m_buildings[buildingIndex][innerBuildingIndex]);
        
        // Warehouses are special cases
        if (buildingIndex == (int)MapGenerator.BUILDING_SET.PASSIVELESS_BUILDING)
        {
            // If warehouse check fails, default to an apartment
            GameObject warehouseGameObj = MarkWarehouse(segmentSet, xPosition, zPosition, i, j);
            // The apartment fallback below leaves the grid untouched, so it occupies this cell
            // only.
            if (warehouseGameObj != null) {
                building = warehouseGameObj;
            } else {
                buildingIndex = (int)MapGenerator.BUILDING_SET.APARTMENT;
                innerBuildingIndex = 0;
                building = m_buildings[buildingIndex][innerBuildingIndex];
            }
        }
	    else if (CanBuildingFit(segmentSet, buildingDimensions, WORLD_SET.BUILDINGS, i, j)) {
	        SetBuildingInWorld(segmentSet, buildingDimensions, WORLD_SET.BUILDINGS, i, j);
	    }
	    else {
	        // If building is too big to fit, default to the passiveless building
            buildingIndex = (int) MapGenerator.BUILDING_SET.PASSIVELESS_BUILDING;
            innerBuildingIndex = 0;
	    }

        if (building == null) {
            building = m_buildings[buildingIndex][innerBuildingIndex];
        }
        return building;

    }

	/// <summary>
	/// Walks the finished grid in i, j order and turns cells into objects, writing shop facilities
	/// into the save file's road records on the way. The cloud or barricades are added after the
	/// walk.
	/// </summary>
	void InstantiateTerrain(MapSegment segmentRoot, WORLD_SET[][] segmentSet, double segmentX, double segmentZ, bool unlocked) {
        Color colour;
        GameObject resource;
        Vector3 rotation;

        // Neighbour offsets in the order they are checked: -z, -x, +z, +x. Each non-road neighbour
        // checked before the first road adds 90 degrees to the shop's facing.
        Vector2[] multipliers = new Vector2[] { new Vector2(0,-1), new Vector2(-1,0), new Vector2(0,1), new Vector2(1,0) };

        PlaceRoad(segmentRoot, segmentX, segmentZ);

        for (int i = 0; i < segmentSize; i++) {
            for (int j = 0; j < segmentSize; j++) {
                resource = null;
                double xPosition = segmentX * segmentSize + i;
                double zPosition = segmentZ * segmentSize + j;

	            float xOffset = 0;
	            float zOffset = 0;
                rotation = Vector3.zero;

                if (segmentX == 0 && segmentZ == 0 && i == 7 && j ==7) {
                    Debug.Log(segmentSet[i][j]);
                }

                switch (segmentSet[i][j]) {

                    case WORLD_SET.BUILDINGS:
                        colour = Color.white;
                        resource = MarkBuilding(segmentSet, xPosition, zPosition, i, j);
                        PlaceRooftopItem(segmentRoot, resource, (float)xPosition, (float)zPosition);
                        break;

                    case WORLD_SET.SHOPS:
                        colour = Color.white;

                        int shopRandom = Random.Range(0, 101);
                        for (int k = 0; k < m_shopWeights.Length; k++) {
                            // The first cumulative bound at or above the roll wins. A roll of 35
                            // gives k = 2 (food store), and because the last bound is 100, every
                            // roll picks a set.
                            if (shopRandom <= m_shopWeights[k]) {

                                if (k < m_shops.Length - 1) {
                                    int shopIndex = Random.Range(0, m_shops[k].Length);
                                    resource = m_shops[k][shopIndex];
                                }
                                else {
                                    resource = m_shops[k][0]; // Since all of passiveless buildings have the same data, no need to randomize, just grab the first one
                                }

                                // Assume default y rotation is 180
                                rotation.y = 180;

                                // Find road specific directions, because of 2D nature, that means up, right, left, down.
                                foreach (Vector2 dir in multipliers) {
                                    if (i + dir.x >= 0 && i + dir.x < segmentSize && j + dir.y >= 0 && j + dir.y < segmentSize) {
                                        if (segmentSet[i + (int)dir.x][j + (int)dir.y] == WORLD_SET.ROAD) {
                                            if (k == (int)SHOP_SET.FOOD_STORE || k == (int)SHOP_SET.PIZZERIA) {

	                                            // Road cells are saved in world cell coordinates, so
	                                            // the neighbour's world cell identifies its save
	                                            // record.
	                                            Vector2 roadCoordinate = new Vector2((float)xPosition + (int)dir.x, (float)zPosition + (int)dir.y);

	                                            for (int l = 0; l < SaveFile.Instance.roadCoordinates.Count; l++) {
		                                            if (SaveFile.Instance.roadCoordinates[l].roadCoords == roadCoordinate) {

			                                            BuildingController buildCon = resource.GetComponent<BuildingController>();
			                                            if (buildCon != null) {
				                                            // Each matching road record takes this shop prefab's
				                                            // cat capacity when the prefab has a
				                                            // BuildingController.
				                                            SaveFile.Instance.roadCoordinates[l].catsAllowed = buildCon.catCapacity;
			                                            }
			                                            SaveFile.Instance.roadCoordinates[l].hasFood = true;
		                                            }
	                                            }
                                            }
	                                        else if (k == (int)SHOP_SET.LAUNDRETTE) {

		                                        Vector2 roadCoordinate = new Vector2((float)xPosition + (int)dir.x, (float)zPosition + (int)dir.y);

		                                        for (int l = 0; l < SaveFile.Instance.roadCoordinates.Count; l++) {
			                                        if (SaveFile.Instance.roadCoordinates[l].roadCoords == roadCoordinate) {

				                                        BuildingController buildCon = resource.GetComponent<BuildingController>();
				                                        if (buildCon != null) {
					                                        SaveFile.Instance.roadCoordinates[l].catsAllowed = buildCon.catCapacity;
				                                        }
				                                        SaveFile.Instance.roadCoordinates[l].hasSleep = true;
				                                        SaveFile.Instance.roadCoordinates[l].hasMating = true;
			                                        }
		                                        }
	                                        }
	                                        // Only the first adjacent road sets the facing and the
	                                        // road flags.
	                                        break;
                                        }
                                        else {
                                            rotation.y += 90;
                                        }
                                    }
                                }

                                if (IsBuildingPoI(resource)) {
                                    // This is mostly to fit with the roads. At their respective entrypoints, buildings in certains spots need to rotate towards the road,
                                    // or tiles just won't fit. This means that we need to know the dimensions with this said rotation.
                                    // Else, just pick any which fits (if it fits, negative rotation is accounted for by position).
                                    Vector3 buildingDimensions = GetBuildingDimensions(resource);
                                    // Non-POI shops keep their unreduced angle (up to 180 + 270 =
                                    // 450), which works the same as an Euler angle. Only POI
                                    // buildings are reduced here for the rotation check.
                                    rotation.y = rotation.y % 360;

	                                if (!CanRotateBuilding (resource, rotation.y)) {
		                                rotation.y = 0;
	                                } 
	                                else if (rotation.y == 90 || rotation.y == 270) {
		                                float x = buildingDimensions.x;
		                                buildingDimensions.x = buildingDimensions.z;
		                                buildingDimensions.z = x;
	                                }

                                    if (CanBuildingFit (segmentSet, buildingDimensions, MapGenerator.WORLD_SET.SHOPS, i, j)) {
	                                    SetBuildingInWorld (segmentSet, buildingDimensions, MapGenerator.WORLD_SET.SHOPS, i, j);

	                                    Vector3 buildingPosition = resource.transform.position;
	                                    // A quarter turn moves the prefab's local offset. The
	                                    // extra offset moves the building back onto its anchor
	                                    // cell.
	                                    if (rotation.y == 90) {
		                                    xOffset = -buildingPosition.x;
		                                    zOffset = buildingPosition.x;
	                                    } else if (rotation.y == 270) {
		                                    xOffset = -buildingPosition.z;
		                                    zOffset = buildingPosition.z;
	                                    }
                                    } else {
	                                    // When a POI does not fit, a random filler from the first
	                                    // four entries is used instead, and the cell is relabelled
	                                    // BUILDINGS so the blank-part check accepts it.
	                                    resource = m_shops [m_shops.Length - 1] [Random.Range(0, 4)];
	                                    segmentSet[i][j] = WORLD_SET.BUILDINGS;
                                    }
                                }
	                            // Rooftop            
	                            PlaceRooftopItem(segmentRoot, resource, (float)xPosition, (float)zPosition);
                                break;
                            }
                        }
                        break;

                    case WORLD_SET.ROAD:
                        colour = Color.white;
                        break;

                    default:
                        colour = Color.clear;
                        break;
                }

                if (!unlocked) {
                    colour = Color.grey;
                }

                // A cell that should hold something but got no prefab is reported. NONE, ROAD and
                // PARK cells are expected to have none.
                if (resource == null && segmentSet[i][j] != WORLD_SET.ROAD && segmentSet[i][j] != WORLD_SET.NONE && segmentSet[i][j] != WORLD_SET.PARK) {
                    Debug.LogError("Blank map part: Segment (" + segmentX + ", " + segmentZ + ") Position: (" + i + ", " + j + ") Set: " + segmentSet[i][j]);
                }

                // NONE cells belong to a footprint anchored elsewhere. Roads are one whole prefab
                // from PlaceRoad, and PARK cells fail the resource check because the park was
                // already placed.
                if (segmentSet[i][j] != WORLD_SET.NONE && segmentSet[i][j] != WORLD_SET.ROAD && resource != null) {
	                InstantiateBlock(segmentRoot, (float)(segmentX * segmentSize) + i + xOffset, (float)(segmentZ * segmentSize) + j + zOffset, resource, colour, rotation);
                }
            }
        }

        if (combineMeshes) {
            segmentRoot.CombineMeshes();
        }

		// Unlocked segments get barricades. Locked ones are covered by a pooled cloud at the
		// segment centre, turned by a random multiple of 90 degrees, and given the lock material.
		if (unlocked) {
			segmentRoot.PlaceBarricades();
		} else {
			GameObject cloud = GameObjectManager.GetObjectFromPool(clouds[Random.Range(0,clouds.Length)]);
			float[] rotations = { 0,90,180,270 };

			cloud.transform.position = new Vector3((float)(segmentX * segmentSize) + 7.5f, 2, (float)(segmentZ * segmentSize) + 7.5f);
			cloud.transform.parent = segmentRoot.Root.transform;
			cloud.transform.rotation = Quaternion.Euler(new Vector3(0,rotations[Random.Range(0,rotations.Length)], 0));

			segmentRoot.SetCloud(cloud);
			segmentRoot.Lock(lockMaterial);
		}
    }

    void PlaceRoad(MapSegment segmentRoot, double segmentX, double segmentZ) {
        double worldSeed = SaveFile.Instance.Seed;
        // The road prefab index comes from the same world seed and coordinates that
        // GenerateSegment passed to GrabRandomSegmentFromSet.
        GameObject road = roads[SegmentRoadArrays.GetSegmentRoadIndex(segmentX, segmentZ, worldSeed)];
        GameObject newRoadObj = GameObjectManager.GetObjectFromPool(road);

        newRoadObj.transform.position = new Vector3((float)(segmentX * 15) + 7, 0, (float)(segmentZ * 15) + 7);
        segmentRoot.AddChild(newRoadObj);
    }

    /// <summary>
    /// Compares by reference against the POI prefab array, so only the prefab assets themselves
    /// match, not instances.
    /// </summary>
    bool IsBuildingPoI(GameObject building) {
        bool isPoi = false;

        for (int i = 0; i < poiBuildings.Length; i++) {
            if (building == poiBuildings[i]) {
                isPoi = true;
            }
        }

        return isPoi;
    }

    void PlaceRooftopItem(MapSegment segmentRoot, GameObject buildingBelow, float xPosition, float zPosition) {
        if (segmentRoot != null && buildingBelow != null) {
            // 20 of the 100 possible rolls (0..19) add an item. Warehouses, pizzerias and POI
            // buildings never get one.
            if (Random.Range(0, 100) < 20) {
                bool warehouse = false, pizzeria = false;
				bool isPoi = IsBuildingPoI (buildingBelow);

                for (int i = 0; i < warehouses.Length; i++) {
                    if (buildingBelow == warehouses[i]) {
                        warehouse = true;
                    }
                }

                for (int i = 0; i < pizzerias.Length; i++) {
                    if (buildingBelow == pizzerias[i]) {
                        pizzeria = true;
                    }
                }

				if (!warehouse && !pizzeria && !isPoi) {

	                GameObject newItem = GameObjectManager.GetObjectFromPool(rooftopItems[Random.Range(0, rooftopItems.Length)]);
	                // The height comes from the prefab's bounds and local y, minus 0.01 so the
	                // item sits just into the roof.
	                float height = buildingBelow.renderer.bounds.size.y - buildingBelow.transform.position.y - 0.01f;
	                float[] rotations = {0, 90, 180, 270};

	                newItem.transform.rotation = Quaternion.Euler(new Vector3(0, rotations[Random.Range(0, rotations.Length)], 0));
	                newItem.transform.position = new Vector3(xPosition, height, zPosition);
	                segmentRoot.AddChild(newItem);
				}
            }
        }
    }

    /// <summary>
    /// Leaves the MapSegment in the dictionary, so a later GenerateSegment finds it again and
    /// rebuilds it if its child count is then zero.
    /// </summary>
    void DeinstantiateSegment(int segmentX, int segmentZ) {
        MapSegment segmentRoot = null;
        string segmentName = SegmentName(segmentX, segmentZ);

        if (m_segmentRootReferences.ContainsKey(segmentName)) {
            segmentRoot = m_segmentRootReferences[segmentName];
        }

        if (segmentRoot != null) {
            segmentRoot.Deinstantiate();
        }
    }

    // Adds a childed building at a given position (zeroed at the bottom left corner of the world)
    void InstantiateBlock(MapSegment parent, float x, float z, GameObject resourceToLoad, Color colour, Vector3 rotation) {
        if (parent != null) {
            Vector3 resourceProperRotation = resourceToLoad.transform.rotation.eulerAngles + rotation;
            GameObject resourceObject = GameObjectManager.GetObjectFromPool(resourceToLoad);

	        // Use resource local, then use world
            resourceObject.transform.position = new Vector3 (x, 0, z) + resourceToLoad.transform.position;
	        resourceObject.transform.rotation = Quaternion.Euler (resourceProperRotation);
		    parent.AddChild (resourceObject);
        }
    }

	void SegmentUnlocked (int segmentX, int segmentZ) {
		if (m_mapLoaded) {
			// Uses the indexer, so the segment must already be in the dictionary, or a
			// KeyNotFoundException is thrown.
			MapSegment segment = m_segmentRootReferences[SegmentName (segmentX, segmentZ)];
			if (segment != null) {
				// Set appropriate segment to unlocked
				for (int i = 0; i < SaveFile.Instance.roadCoordinates.Count; i++) {
					if (SaveFile.Instance.roadCoordinates[i].segmentIdentifier == new Vector2(segmentX, segmentZ)) {
						SaveFile.Instance.roadCoordinates[i].unlocked = true;
					}
				}

				segmentCount++;
				// The third-segment task is sent at most once, and only after EnableTask3rdSegment
				// has armed it.
				if (m_sendTask3rdSegment && !m_sentTask3rdSegment && segmentCount >= 3) {
					Messenger<string,bool>.Broadcast ("TaskC3rdSegment", "TaskC3rdSegment", true);
					m_sentTask3rdSegment = true;
				}
				// Unlock the segment itself and update the appropriate neighbours
				segment.Unlock ();
				// Walks the 3x3 block: the unlocked segment gets barricades, and each already
				// unlocked neighbour removes the barricades that face it.
				for (int i = segmentX - 1; i <= segmentX + 1; i++) {
					for (int j = segmentZ - 1; j <= segmentZ + 1; j++) {
						if (i == segmentX && j == segmentZ) {
							segment.PlaceBarricades ();
						} else if (SaveFile.Instance.IsSegmentUnlocked(i,j)) {
							m_segmentRootReferences[SegmentName (i, j)].RemoveBarricades (segmentX, segmentZ);
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Builds or reactivates the segment with its saved lock state. Before LoadMap this is ignored.
    /// </summary>
    void SegmentBecameVisible(int segmentX, int segmentZ) {
        if (m_mapLoaded) {
            GenerateSegment(segmentX, segmentZ, SaveFile.Instance.IsSegmentUnlocked(segmentX,segmentZ));
        }
    }

    void SegmentBecameInvisible(int segmentX, int segmentZ) {
        if (m_mapLoaded) {
            DeinstantiateSegment(segmentX, segmentZ);
        }
    }

    /// <summary>
    /// Unlike SegmentBecameInvisible, this calls Destroy, and the dictionary entry is left in
    /// place.
    /// </summary>
    void SegmentDestroy(int segmentX, int segmentZ) {
        if (m_mapLoaded) {
            MapSegment segmentRoot = null;
            string segmentName = SegmentName(segmentX, segmentZ);

            if (m_segmentRootReferences.ContainsKey(segmentName)) {
                segmentRoot = m_segmentRootReferences[segmentName];
            }

            if (segmentRoot != null) {
                segmentRoot.Destroy();
            }
        }
    }

    // naming convention of segments | Segment_x:z |
    public string SegmentName(double segmentX, double segmentZ) {
        // Doubles print without a decimal point when whole, so (1, -2) gives Segment_1:-2, which
        // GetSegmentCoordsFromName can parse back.
        return "Segment_" + segmentX + ":" + segmentZ;
    }

    public Vector2 GetSegmentCoordsFromName(string segmentName) {
        Vector2 segmentCoords = Vector2.zero;
        char[] delimeterChars = {'_', ':'};

        // Splitting Segment_1:-2 on '_' and ':' gives Segment, 1 and -2. Any other shape, or a
        // part that is not an integer, returns (0, 0).
        string[] words = segmentName.Split(delimeterChars);
        if (words.Length == 3) {
            int x = 0, z = 0;
            bool[] isNum = {int.TryParse(words[1], out x), int.TryParse(words[2], out z)};
            if (isNum[0] && isNum[1]) {
                segmentCoords.x = x; segmentCoords.y = z;
            }
        }
        return segmentCoords;
    }

    /// <summary>
    /// The tier is one more than the Chebyshev distance from the origin: (1, 0) gives 2 and (2, -1)
    /// gives max(3, 2) = 3. The origin case returns 1, the same result as the formula.
    /// </summary>
    public int TierFromSegment(int x, int z)
    {
        if (x == 0 && z == 0)
        {
            return 1;
        }

        return Mathf.Max(Mathf.Abs(x) + 1, Mathf.Abs(z) + 1);
    }

	/// <summary>
	/// Set once the third-segment task has been broadcast, so it is never sent twice.
	/// </summary>
	bool m_sentTask3rdSegment = false;
	/// <summary>
	/// Set by EnableTask3rdSegment. It both arms the broadcast and tells OnDisable that the
	/// listener is already gone.
	/// </summary>
	bool m_sendTask3rdSegment = false;
}
