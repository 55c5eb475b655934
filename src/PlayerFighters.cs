using UnityEngine;
using System.Collections;

/// <summary>
/// Owns the list of selectable jets, builds their hangar missiles and runs the barrel-roll evasion.
/// </summary>
public class PlayerFighters : MonoBehaviour
{
  public float EvadeTime;
  public AnimationCurve curvEvade;

  public PlayerFighter[] Fighters;
  /// <summary>
  /// Index into Fighters; it starts at 1, so Fighters needs at least two entries until
  /// SetFighterIndex is called, and that first call levels jet 1's model.
  /// </summary>
  protected int MyFighterIndex = 1;

  public PlayerFighter MyFighter
  {
    get {
      return Fighters[MyFighterIndex];    
    }
  }
  protected PlayerFighter _MyFighter;

  public HangarMissile SampleMissile;
  void Start()
  {
    // The template is deactivated first, so the clones made below start inactive and are switched
    // on one by one.
    SampleMissile.gameObject.SetActive(false);
    foreach (var item in Fighters)
    {
      item.PrimMissiles = new HangarMissile[item.PrimMissilePos.Length];
      for (int i = 0; i < item.PrimMissilePos.Length; ++i)
      {
        // Unlike Awake in PlayerFighter, this assumes every mount point has a MeshRenderer.
        item.PrimMissilePos[i].GetComponent<MeshRenderer>().enabled = false;
        var newMissile = Instantiate(SampleMissile, item.transform).GetComponent<HangarMissile>();
        newMissile.transform.position = item.PrimMissilePos[i].transform.position;
        newMissile.transform.rotation = item.PrimMissilePos[i].transform.rotation;
        // Parenting the copy to FighterModel after placing it keeps it on the mount point while
        // the model rolls.
        newMissile.transform.SetParent(item.FighterModel);
        newMissile.gameObject.SetActive(true);
        item.PrimMissiles[i] = newMissile;
      }
      item.SecMissiles = new HangarMissile[item.SecMissilePos.Length];
      for (int i = 0; i < item.SecMissilePos.Length; ++i)
      {
        item.SecMissilePos[i].GetComponent<MeshRenderer>().enabled = false;
        var newMissile = Instantiate(SampleMissile, item.transform).GetComponent<HangarMissile>();
        newMissile.transform.position = item.SecMissilePos[i].transform.position;
        newMissile.transform.rotation = item.SecMissilePos[i].transform.rotation;
        newMissile.transform.SetParent(item.FighterModel);
        newMissile.gameObject.SetActive(true);
        item.SecMissiles[i] = newMissile;
      }
    }
  }
  #region Utilities

  public void SetFighterIndex(int index)
  {
    // A roll still running stops here, and the last jet's model is set level again.
    StopAllCoroutines();
    var lastEuler = Fighters[MyFighterIndex].FighterModel.localEulerAngles;
    lastEuler.z = 0;
    Fighters[MyFighterIndex].FighterModel.localEulerAngles = lastEuler;
    MyFighterIndex = index;
    // All jets are deactivated first, so only the selected one stays visible even if the index is
    // unchanged.
    foreach (var fighter in Fighters)
      fighter.gameObject.SetActive(false);
    var theFighter = Fighters[index];
    theFighter.gameObject.SetActive(true);
    // Evading is cleared with the roll stopped above.
    Evading = 0;
    var euler = theFighter.transform.localEulerAngles;
    euler.z = 0; // Remove residual Roll rotation
    theFighter.transform.localEulerAngles = euler;
    // Show only selected missiles
    foreach (var item in theFighter.PrimMissiles)
      item.ShowMissile(Player.Slot2UID);
    foreach (var item in theFighter.SecMissiles)
      item.ShowMissile(Player.Slot3UID);
  }
  /// <summary>
  /// lr gives the roll direction passed to Co_Roll: 1 rolls right, -1 rolls left.
  /// </summary>
  public void ManeuverRoll(int lr)
  {
    // A roll needs nearly full energy and uses all of it up, so the threshold is 0.99 rather than
    // exactly 1.
    if (MissionManager.Energy < 0.99f)
      return;
    
    // Cancel locked enemy if rolling
    MissionManager.Energy = 0;
    if (Player.Me.LockedEnemy != null)
    {
      Player.Me.LockedEnemy.LockTimePassed = 0;
      Player.Me.LockedEnemy = null;
    }

    StartCoroutine(Co_Roll(lr));
  }
  #endregion

  internal int Evading;
  /// <summary>
  /// While the roll runs, Evading holds the direction; it goes back to 0 at the end.
  /// </summary>
  IEnumerator Co_Roll(int lr)  // 1 is right, -1 is left
  {
    // Redirect all missiles
    foreach (var missileObj in GameObject.FindGameObjectsWithTag("Missile"))
    {
      var missile = missileObj.GetComponent<AbstractMissile>();
      if (missile.GoalBody == Player.Me) // null means the bullet now is not going to hit any one
        missile.GoalBody = null;
    }
    Evading = lr;
    var localEuler = Fighters[MyFighterIndex].FighterModel.localEulerAngles;
    localEuler.z = 0;  // make sure two fighter models are not twisted
    float duration = EvadeTime;
    float endTime = Time.time + duration;
    while (Time.time < endTime)
    {
      // Example: with EvadeTime 1 and 0.25 s left, normTime is 0.75.
      float normTime = 1 - (endTime - Time.time) / duration;  // 0 ~ 1
      // A curve running from 0 to 1 gives one full turn of 360 degrees; the sign is set by lr.
      localEuler.z = curvEvade.Evaluate(normTime) * -360 * lr;
      Fighters[MyFighterIndex].FighterModel.localEulerAngles = localEuler;
      yield return new WaitForFixedUpdate();
    }
    localEuler.z = 0;  // make sure two fighter models are not twisted
    Fighters[MyFighterIndex].FighterModel.localEulerAngles = localEuler;
    Evading = 0;
    yield return null;
  }
}
