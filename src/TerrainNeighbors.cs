using UnityEngine;

/// <summary>
/// Needs a Terrain on the same GameObject, or Start throws.
/// </summary>
public class TerrainNeighbors : MonoBehaviour
{
    public Terrain left;
    public Terrain top;
    public Terrain right;
    public Terrain bottom;

    private void Start()
    {
        // تطبيق إعدادات الجيران عند بدء اللعبة
        GetComponent<Terrain>().SetNeighbors(left, top, right, bottom);
    }
}
