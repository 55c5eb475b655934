/*
 * Registers the level singleton, swaps in terrain textures stored on the device, and answers
 * ground-height queries. Awake stores Me, then for levels above 1 tries one image file per entry
 * in MainTerrains; TerrainY later reads those same terrains.
 */
using System;
using System.IO;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public int LevelNo = 2;
    public float TerrainSize = 1000f;
    public float MinAltitude = 0;
    public float MaxAltitude = 100f;

    public AudioClip BackgroundMusicClip;
    public static LevelManager Me;
    public Terrain[] MainTerrains;
    private void Awake()
    {
        Me = this;

        if (LevelNo > 1)
        {
            for (int i = 0; i < MainTerrains.Length; i++)
            {
                // Files are matched to terrains by index, so level 2, terrain 0 reads Lv2-0.dat
                // from the persistent data folder.
                string fileName = string.Format("Lv{0}-{1}.dat", LevelNo, i);
                string texturePath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);
                FileInfo fi = new FileInfo(texturePath);

                // Files of 512000 bytes or less are skipped and the terrain keeps its texture;
                // load errors are logged and the next terrain is tried.
                if (fi.Exists && fi.Length > 512000L)
                {
                    try
                    {
                        ZenrilorDebug.Log("Texture Downloaded: " + fileName);
                        // LoadImage resizes the texture to the decoded image, so 2048 is only the
                        // starting size.
                        Texture2D t = new Texture2D(2048, 2048);
                        t.wrapMode = TextureWrapMode.Clamp;
                        t.LoadImage(File.ReadAllBytes(texturePath));
                        SetTerrainTexture(MainTerrains[i], t);
                    }
                    catch (Exception e)
                    {
                        ZenrilorDebug.LogError(e.Message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// In Strike mode only, returns the world-space ground height under pos from the first terrain
    /// whose x and z bounds, edges included, contain it. SampleHeight is relative to the terrain,
    /// so its y is added: a terrain at y 10 sampling 5 gives 15. Outside every terrain the result
    /// is 0.
    /// </summary>
    public float TerrainY(Vector3 pos)
    {
        if (GameManager.GameMode != GameMODE.Strike)
            return 0;

        foreach (Terrain MainTerrain in MainTerrains)
        {
            if (MainTerrain.transform.position.x <= pos.x && pos.x <= MainTerrain.transform.position.x + MainTerrain.terrainData.size.x
                && MainTerrain.transform.position.z <= pos.z && pos.z <= MainTerrain.transform.position.z + MainTerrain.terrainData.size.z)
            {
                return MainTerrain.transform.position.y + MainTerrain.SampleHeight(pos);
            }
        }

        return 0;
    }

    /// <summary>
    /// Replaces the diffuse texture of the terrain's first layer.
    /// </summary>
    void SetTerrainTexture(Terrain terrain, Texture2D texture)
    {
        terrain.terrainData.terrainLayers[0].diffuseTexture = texture;
    }
}
