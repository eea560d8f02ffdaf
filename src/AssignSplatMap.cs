/*
 * Paints the attached terrain's splatmap once at start: each alphamap cell gets layer weights from
 * its steepness, normalized to sum to one, and the whole grid is written back in one call.
 */
using UnityEngine;
using System.Linq;

public class AssignSplatMap : MonoBehaviour
{
	void Start()
	{
		Terrain terrain = GetComponent<Terrain>();
		TerrainData terrainData = terrain.terrainData;
		
		float[,,] splatmapData = new float[terrainData.alphamapWidth, terrainData.alphamapHeight, terrainData.alphamapLayers];
		
		for (int y = 0; y < terrainData.alphamapHeight; y++)
		{
			for (int x = 0; x < terrainData.alphamapWidth; x++)
			{
				//----Normalise x/y coordinates to range 0-1 
				float y_01 = (float)y / (float)terrainData.alphamapHeight;
				float x_01 = (float)x / (float)terrainData.alphamapWidth;
				
				// sample the steepness
				float height = terrainData.GetSteepness(y_01,x_01);
				
				// weights for each layer
				float[] splatWeights = new float[terrainData.alphamapLayers];
				
				// flat areas
				splatWeights[0] = 1;
				
				// snow supports steep angles, but only at certain points
				splatWeights[1] = 1.0f - Mathf.Clamp01(height*height / (terrainData.heightmapHeight/0.3f));
				// Dividing by heightmapHeight/5 rather than /0.3 makes this layer fade to zero at
				// lower steepness than layer 1.
				splatWeights[2] = 1.0f - Mathf.Clamp01(height*height / (terrainData.heightmapHeight/5.0f));
				
				// Layer 0 is 1 and the others lie in 0-1, so z is at least 1; on flat ground three
				// layers each become 1/3.
				float z = splatWeights.Sum();
				
				for (int i = 0; i < terrainData.alphamapLayers; i++)
				{
					splatWeights[i] /= z;
					
					splatmapData[x, y, i] = splatWeights[i];
				}
			}
		}
		
		terrainData.SetAlphamaps(0, 0, splatmapData);
	}
}
