/*
 * Shows or hides the hangar aircraft and sets its missile mounts to the loadout in
 * GameManager.Client. MakeActive toggles the object only when its state differs. It then uses
 * missile_slot_2 as the model index for the primary mounts and missile_slot_3 for the secondary
 * ones, so both arrays must be filled first.
 */
using UnityEngine;

public class HangarFighter : MonoBehaviour {
    internal HangarMissile[] PrimMissiles, SecMissiles;
    public Transform[] PrimMissilesPos, SecondMissilesPos;
	public float Dist=18;

    public void MakeActive(bool active) {
        if (active && !gameObject.activeInHierarchy)
            gameObject.SetActive(true);
        else if (!active && gameObject.activeInHierarchy)
            gameObject.SetActive(false);

        foreach (var primMissile in PrimMissiles)
            primMissile.ShowMissile((int)GameManager.Client.missile_slot_2);
        foreach (var secMissile in SecMissiles)
            secMissile.ShowMissile((int)GameManager.Client.missile_slot_3);
    }
}
