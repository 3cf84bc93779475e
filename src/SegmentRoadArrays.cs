using UnityEngine;

/// <summary>
/// The road layouts a segment can have. Every layout has the centre cross, so its roads reach the
/// middle cell of all four edges and join the roads of any neighbour; the layouts differ only in
/// the roads inside the segment. Layout n is drawn by the road prefab MapGenerator.roads[n].
/// </summary>
public static class SegmentRoadArrays
{
	const int SEGMENT_SIZE = 15;

	/// <summary>
	/// 0 is the cross alone, 1 adds a ring three cells in from the edges, 2 adds the ring's two
	/// sides that run along x, and 3 the two sides that run along z.
	/// </summary>
	const int LAYOUT_COUNT = 4;

	/// <summary>
	/// The same segment and world seed always give the same index. It is worked out from its
	/// arguments alone and never from Random, because MapGenerator asks for it again after other
	/// Random draws.
	/// </summary>
	public static int GetSegmentRoadIndex(double segmentX, double segmentZ, double worldSeed)
	{
		unchecked
		{
			int hash = (int)segmentX * 73856093 ^ (int)segmentZ * 19349663 ^ worldSeed.GetHashCode() * 83492791;
			// Mixes the high bits down, so the remainder does not repeat every few segments.
			hash ^= hash >> 16;
			hash *= 0x45d9f3b;
			hash ^= hash >> 16;
			return (hash % LAYOUT_COUNT + LAYOUT_COUNT) % LAYOUT_COUNT;
		}
	}

	/// <summary>
	/// A new array of the segment's layout, indexed [x, z] within the segment, where 1 is road and
	/// 0 is free ground.
	/// </summary>
	public static int[,] GrabRandomSegmentFromSet(double segmentX, double segmentZ, double worldSeed)
	{
		int layout = GetSegmentRoadIndex(segmentX, segmentZ, worldSeed);
		int centre = SEGMENT_SIZE / 2;
		int inner = 3;
		int outer = SEGMENT_SIZE - 1 - inner;
		int[,] roads = new int[SEGMENT_SIZE, SEGMENT_SIZE];

		for (int i = 0; i < SEGMENT_SIZE; i++)
		{
			for (int j = 0; j < SEGMENT_SIZE; j++)
			{
				bool insideRing = i >= inner && i <= outer && j >= inner && j <= outer;
				bool alongX = insideRing && (j == inner || j == outer);
				bool alongZ = insideRing && (i == inner || i == outer);

				if (i == centre || j == centre ||
				    (layout == 1 && (alongX || alongZ)) || (layout == 2 && alongX) || (layout == 3 && alongZ))
				{
					roads[i, j] = 1;
				}
			}
		}
		return roads;
	}
}
