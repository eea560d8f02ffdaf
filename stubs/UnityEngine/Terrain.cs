// Stand-in for UnityEngine.Terrain and TerrainData: the terrain asset's heightmap, size and
// splat (alphamap) layers are kept; steepness is computed from the heights, and SetAlphamaps
// stores the layer weights. Nothing is drawn.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    public class TerrainData : Object
    {
        /// <summary>The asset's content, set where the terrain is built: heights from 0 to 1
        /// indexed [y, x], the size in metres, the alphamap resolution and the number of splat layers.</summary>
        public float[,] m_Heights = new float[33, 33];
        public Vector3 m_Size = new Vector3(1000f, 600f, 1000f);
        public int m_AlphamapResolution = 512;
        public int m_AlphamapLayers;
        /// <summary>Layer weights indexed [y, x, layer], as SetAlphamaps wrote them.</summary>
        public float[,,] m_Alphamaps;

        public int heightmapHeight { get { return m_Heights.GetLength(0); } }
        public int alphamapWidth { get { return m_AlphamapResolution; } }
        public int alphamapHeight { get { return m_AlphamapResolution; } }
        public int alphamapLayers { get { return m_AlphamapLayers; } }

        /// <summary>Height in metres at normalised (x, y), bilinear between the samples.</summary>
        float Height(float x, float y)
        {
            int h = m_Heights.GetLength(0), w = m_Heights.GetLength(1);
            if (w < 2 || h < 2) return m_Heights[0, 0] * m_Size.y;
            float fx = Mathf.Clamp01(x) * (w - 1), fy = Mathf.Clamp01(y) * (h - 1);
            int x0 = Mathf.Min(Mathf.FloorToInt(fx), w - 2), y0 = Mathf.Min(Mathf.FloorToInt(fy), h - 2);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.Lerp(m_Heights[y0, x0], m_Heights[y0, x0 + 1], tx);
            float b = Mathf.Lerp(m_Heights[y0 + 1, x0], m_Heights[y0 + 1, x0 + 1], tx);
            return Mathf.Lerp(a, b, ty) * m_Size.y;
        }

        /// <summary>The slope at normalised (x, y) in degrees: 0 flat, toward 90 for a wall.</summary>
        public float GetSteepness(float x, float y)
        {
            float ex = 1f / Mathf.Max(1, m_Heights.GetLength(1) - 1), ey = 1f / Mathf.Max(1, m_Heights.GetLength(0) - 1);
            float gx = (Height(x + ex, y) - Height(x - ex, y)) / (2f * ex * m_Size.x);
            float gz = (Height(x, y + ey) - Height(x, y - ey)) / (2f * ey * m_Size.z);
            return Mathf.Atan(Mathf.Sqrt(gx * gx + gz * gz)) * Mathf.Rad2Deg;
        }

        /// <summary>Writes map[y, x, layer] at (xBase, yBase); the map's layer count must match.</summary>
        public void SetAlphamaps(int xBase, int yBase, float[,,] map)
        {
            if (map.GetLength(2) != m_AlphamapLayers)
            {
                Debug.LogError("X, Y and layer count of the alphamap must match the terrain's");
                return;
            }
            if (m_Alphamaps == null) m_Alphamaps = new float[m_AlphamapResolution, m_AlphamapResolution, m_AlphamapLayers];
            for (int y = 0; y < map.GetLength(0); y++)
                for (int x = 0; x < map.GetLength(1); x++)
                    for (int l = 0; l < m_AlphamapLayers; l++)
                        if (yBase + y < m_AlphamapResolution && xBase + x < m_AlphamapResolution)
                            m_Alphamaps[yBase + y, xBase + x, l] = map[y, x, l];
        }
    }
}
