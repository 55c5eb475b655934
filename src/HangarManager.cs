/*
 * Sets up the hangar scene: two pilot animations started two seconds apart, and copies of one
 * sample missile on every fighter's primary and secondary mount points. UpdateFighterModels shows
 * only the fighter chosen by the home widget and sets the promo camera distance from it. Update
 * turns off light cones near the camera. GUIManager turns this camera through Me during touch
 * moves.
 */
using System.Collections;
using UnityEngine;

public class HangarManager : MonoBehaviour
{
    public static HangarManager Me;
    public Transform TransSpecialPrize;

    public HangarCamera HangCamera;
    public GameObject objHangarAnimation;
    public Transform[] LightCones;
    //--------------------------------------------
    public HangarFighter[] Fighters;
    public HangarMissile SampleMissile;
    public Animator[] PilotAnims;
    //--------------------------------------------
    private void Awake()
    {
        HangarManager.Me = this;
        // PilotAnims needs at least two entries; the second pilot gets its Start trigger two
        // seconds after the first.
        this.StartCoroutine(StartPilotAnim(PilotAnims[0], 0));
        this.StartCoroutine(StartPilotAnim(PilotAnims[1], 2));
    }

    public IEnumerator StartPilotAnim(Animator PilotAnim, float delay)
    {
        yield return new WaitForSeconds(delay);
        PilotAnim.SetTrigger("Start");
        yield return null;
    }
    private void Start()
    {
        // The sample stays hidden and each clone copies its inactive state, so every clone is
        // activated explicitly below.
        SampleMissile.gameObject.SetActive(false);
        foreach (var f in Fighters)
        {
            // Arrays are sized to the mount counts. Each mount's mesh is hidden and replaced by a
            // clone parented to the fighter, placed at the mount's position and rotation.
            f.PrimMissiles = new HangarMissile[f.PrimMissilesPos.Length];
            for (int i = 0; i < f.PrimMissilesPos.Length; ++i)
            {
                f.PrimMissilesPos[i].GetComponent<MeshRenderer>().enabled = false;
                var m = Instantiate<HangarMissile>(SampleMissile, f.transform).GetComponent<HangarMissile>();
                m.transform.position = f.PrimMissilesPos[i].transform.position;
                m.transform.rotation = f.PrimMissilesPos[i].transform.rotation;
                m.gameObject.SetActive(true);
                f.PrimMissiles[i] = m;
            }

            f.SecMissiles = new HangarMissile[f.SecondMissilesPos.Length];
            for (int i = 0; i < f.SecondMissilesPos.Length; ++i)
            {
                f.SecondMissilesPos[i].GetComponent<MeshRenderer>().enabled = false;
                var m = Instantiate<HangarMissile>(SampleMissile, f.transform).GetComponent<HangarMissile>();
                m.transform.position = f.SecondMissilesPos[i].transform.position;
                m.transform.rotation = f.SecondMissilesPos[i].transform.rotation;
                m.gameObject.SetActive(true);
                f.SecMissiles[i] = m;
            }
        }
    }

    public void UpdateFighterModels()
    {
        foreach (HangarFighter f in Fighters)
            if (f != null)
                f.MakeActive(false);

        // The index comes from the home widget's CurrentFighterID and must lie within Fighters;
        // every other fighter stays inactive.
        var hf = Me.Fighters[GUIManager.Me.wdgHome.CurrentFighterID];
        
        if (hf != null)
        {
            HangCamera.PromoCamInitDist = hf.Dist;
            hf.MakeActive(true);
        }
    }
    void Update()
    {
        foreach (var light in LightCones)
        {
            // Comparing the squared distance with 10 * 10 tests a 10-unit radius without a square
            // root; cones closer than that are turned off.
            if ((light.position - HangCamera.transform.position).sqrMagnitude < 10 * 10)
                light.gameObject.SetActive(false);
            else
                light.gameObject.SetActive(true);
        }
    }
}
