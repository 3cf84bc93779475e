// A plain stand-in for SimplexNoise (2D and 3D simplex noise), written for this project from the published algorithm (Perlin 2001; Gustavson, "Simplex noise demystified", 2005).
using System;

/// <summary>Simplex noise in [-1, 1]; the same arguments always give the same value.</summary>
public static class SimplexNoise
{
	private static readonly int[][] s_Grad3 =
	{
		new[] { 1, 1, 0 }, new[] { -1, 1, 0 }, new[] { 1, -1, 0 }, new[] { -1, -1, 0 },
		new[] { 1, 0, 1 }, new[] { -1, 0, 1 }, new[] { 1, 0, -1 }, new[] { -1, 0, -1 },
		new[] { 0, 1, 1 }, new[] { 0, -1, 1 }, new[] { 0, 1, -1 }, new[] { 0, -1, -1 }
	};

	/// <summary>Ken Perlin's reference permutation of 0..255.</summary>
	private static readonly int[] s_P =
	{
		151, 160, 137, 91, 90, 15, 131, 13, 201, 95, 96, 53, 194, 233, 7, 225, 140, 36, 103, 30, 69, 142,
		8, 99, 37, 240, 21, 10, 23, 190, 6, 148, 247, 120, 234, 75, 0, 26, 197, 62, 94, 252, 219, 203,
		117, 35, 11, 32, 57, 177, 33, 88, 237, 149, 56, 87, 174, 20, 125, 136, 171, 168, 68, 175, 74, 165,
		71, 134, 139, 48, 27, 166, 77, 146, 158, 231, 83, 111, 229, 122, 60, 211, 133, 230, 220, 105, 92, 41,
		55, 46, 245, 40, 244, 102, 143, 54, 65, 25, 63, 161, 1, 216, 80, 73, 209, 76, 132, 187, 208, 89,
		18, 169, 200, 196, 135, 130, 116, 188, 159, 86, 164, 100, 109, 198, 173, 186, 3, 64, 52, 217, 226, 250,
		124, 123, 5, 202, 38, 147, 118, 126, 255, 82, 85, 212, 207, 206, 59, 227, 47, 16, 58, 17, 182, 189,
		28, 42, 223, 183, 170, 213, 119, 248, 152, 2, 44, 154, 163, 70, 221, 153, 101, 155, 167, 43, 172, 9,
		129, 22, 39, 253, 19, 98, 108, 110, 79, 113, 224, 232, 178, 185, 112, 104, 218, 246, 97, 228, 251, 34,
		242, 193, 238, 210, 144, 12, 191, 179, 162, 241, 81, 51, 145, 235, 249, 14, 239, 107, 49, 192, 214, 31,
		181, 199, 106, 157, 184, 84, 204, 176, 115, 121, 50, 45, 127, 4, 150, 254, 138, 236, 205, 93, 222, 114,
		67, 29, 24, 72, 243, 141, 128, 195, 78, 66, 215, 61, 156, 180
	};

	private static readonly int[] s_Perm = new int[512];

	static SimplexNoise()
	{
		for (int i = 0; i < 512; i++)
			s_Perm[i] = s_P[i & 255];
	}

	/// <summary>2D simplex noise.</summary>
	public static double noise(double xin, double yin)
	{
		double F2 = 0.5 * (Math.Sqrt(3.0) - 1.0), G2 = (3.0 - Math.Sqrt(3.0)) / 6.0;
		// Skew to find the simplex cell, then unskew back to the cell origin.
		double s = (xin + yin) * F2;
		int i = FastFloor(xin + s), j = FastFloor(yin + s);
		double t = (i + j) * G2;
		double x0 = xin - (i - t), y0 = yin - (j - t);
		// Which of the two triangles of the cell holds the point.
		int i1 = x0 > y0 ? 1 : 0, j1 = x0 > y0 ? 0 : 1;
		double x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
		double x2 = x0 - 1.0 + 2.0 * G2, y2 = y0 - 1.0 + 2.0 * G2;
		int ii = i & 255, jj = j & 255;
		double n = Corner(s_Perm[ii + s_Perm[jj]] % 12, x0, y0, 0, 0.5)
			+ Corner(s_Perm[ii + i1 + s_Perm[jj + j1]] % 12, x1, y1, 0, 0.5)
			+ Corner(s_Perm[ii + 1 + s_Perm[jj + 1]] % 12, x2, y2, 0, 0.5);
		return 70.0 * n;
	}

	/// <summary>3D simplex noise.</summary>
	public static double noise(double xin, double yin, double zin)
	{
		const double F3 = 1.0 / 3.0, G3 = 1.0 / 6.0;
		double s = (xin + yin + zin) * F3;
		int i = FastFloor(xin + s), j = FastFloor(yin + s), k = FastFloor(zin + s);
		double t = (i + j + k) * G3;
		double x0 = xin - (i - t), y0 = yin - (j - t), z0 = zin - (k - t);
		// Which of the six tetrahedra of the cell holds the point: offsets of its second and third corners.
		int i1, j1, k1, i2, j2, k2;
		if (x0 >= y0)
		{
			if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
			else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
			else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
		}
		else
		{
			if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
			else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
			else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
		}
		double x1 = x0 - i1 + G3, y1 = y0 - j1 + G3, z1 = z0 - k1 + G3;
		double x2 = x0 - i2 + 2.0 * G3, y2 = y0 - j2 + 2.0 * G3, z2 = z0 - k2 + 2.0 * G3;
		double x3 = x0 - 1.0 + 3.0 * G3, y3 = y0 - 1.0 + 3.0 * G3, z3 = z0 - 1.0 + 3.0 * G3;
		int ii = i & 255, jj = j & 255, kk = k & 255;
		double n = Corner(s_Perm[ii + s_Perm[jj + s_Perm[kk]]] % 12, x0, y0, z0, 0.6)
			+ Corner(s_Perm[ii + i1 + s_Perm[jj + j1 + s_Perm[kk + k1]]] % 12, x1, y1, z1, 0.6)
			+ Corner(s_Perm[ii + i2 + s_Perm[jj + j2 + s_Perm[kk + k2]]] % 12, x2, y2, z2, 0.6)
			+ Corner(s_Perm[ii + 1 + s_Perm[jj + 1 + s_Perm[kk + 1]]] % 12, x3, y3, z3, 0.6);
		return 32.0 * n;
	}

	/// <summary>A corner's contribution: (r2 - d^2)^4 times the gradient's dot with the offset.</summary>
	private static double Corner(int gi, double x, double y, double z, double r2)
	{
		double t = r2 - x * x - y * y - z * z;
		if (t < 0)
			return 0.0;
		t *= t;
		int[] g = s_Grad3[gi];
		return t * t * (g[0] * x + g[1] * y + g[2] * z);
	}

	private static int FastFloor(double x)
	{
		return x > 0 ? (int)x : (int)x - (x == (int)x ? 0 : 1);
	}
}
