/*
 * Keeps one model from Missiles visible on a mount, chosen by index; Hide blanks the mount and
 * shows the last chosen model again after a delay.
 */
using UnityEngine;

public class HangarMissile : MonoBehaviour {

	internal int UID = -1;
    public GameObject[] Missiles;

    public void ShowMissile(int uid) {
        UID = uid;
        foreach (var missile in Missiles)
            if (missile.activeInHierarchy)
                missile.SetActive(false);

        Missiles[uid].SetActive(true);
    }

    public void Hide(float reloadDur) {
        foreach (var missile in Missiles)
            if (missile.activeInHierarchy)
                missile.SetActive(false);
        // Invoke looks the method up by name, and ShowMissile must already have set UID to a valid
        // index.
        Invoke("ShowCurMissile",reloadDur);
    }
	private void ShowCurMissile(){
		Missiles[UID].SetActive(true);
	}
}
