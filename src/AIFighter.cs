using UnityEngine;

/// <summary>
/// The jet model of an AI aircraft: one skin per fighter id, of which only the unit's own shows.
/// SatRotationSpeed is its turn rate in degrees per second.
/// </summary>
public class AIFighter : SupportFighter
{
    public GameObject[] Skins;

    public void SetSkin(int index)
    {
        for (int i = 0; i < Skins.Length; i++)
            Skins[i].SetActive(i == index);
    }
}
