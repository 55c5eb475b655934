/*
 * Spawns one-shot visual effects from prototypes held in a static singleton. Awake stores Me and
 * deactivates every prototype, so copies made by Instantiate start inactive. ShowFXOn picks a
 * prototype, rotation, volume and lifetime for the effect name, then clones it at the target. It
 * sets Velocity and Volume while the copy is inactive, then activates it, so the sample's Awake
 * sees those values. Each copy is destroyed after its lifetime.
 */
using UnityEngine;

public class SpecialEffects : MonoBehaviour
{
  public enum EffectName
  {
    TurretSpark,
    SmokeBlack,
    ExplosionSmall,
    ExplosionBig,
    ExplosionHuge,
    ExplosionSmallPlayer,
    ExplosionBigPlayer,
    Flare,
  };
  public SpecialEffectSample TurretSpark;
  public SpecialEffectSample SmokeBlack;
  public SpecialEffectSample ExplosionSmall;
  public SpecialEffectSample ExplosionBig;
  public SpecialEffectSample ExplosionHuge;
  public SpecialEffectSample ExplosionSmallPlayer;
  public SpecialEffectSample ExplosionBigPlayer;
  public SpecialEffectSample Flare;

  public static SpecialEffects Me;  // 这个类的自身指针
  void Awake()
  {
    Me = this;

    TurretSpark.gameObject.SetActive(false);
    SmokeBlack.gameObject.SetActive(false);
    ExplosionSmall.gameObject.SetActive(false);
    ExplosionBig.gameObject.SetActive(false);
    ExplosionHuge.gameObject.SetActive(false);
    ExplosionSmallPlayer.gameObject.SetActive(false);
    ExplosionBigPlayer.gameObject.SetActive(false);
    Flare.gameObject.SetActive(false);
  }
  public GameObject ShowFXOn(EffectName effectName, Transform goalBody, Vector3 velocity)
  {
    SpecialEffectSample sample = null;
    Quaternion quat=new Quaternion();
    Vector3 position = goalBody.position;
    float lifetime = 0;
    float volume = 1;  // 音量

    switch (effectName)
    {
      case EffectName.TurretSpark:
        // Random.Range with ints excludes the upper bound, so one spark in five gets a volume of
        // 0.1–0.5 and the rest are silent.
        if (Random.Range(0, 5) ==0)
          volume = Random.Range(0.1f, 0.5f);
        else
          volume = 0;
        // Sparks spawn only on an AIAirForce, at one of its SparkPositions. For any other body the
        // sample stays null and the call returns null.
        AIAirForce aifighter = goalBody.GetComponent<AIAirForce>();
        if (aifighter != null)
        {
          sample = TurretSpark;
          position = aifighter.SparkPositions[Random.Range(0, aifighter.SparkPositions.Length)].position;
          quat = Quaternion.Euler(new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180)));
          lifetime = 1;
        }
        break;
      case EffectName.SmokeBlack:
        sample = SmokeBlack;
        lifetime = 10;
        break;
      case EffectName.ExplosionSmall:
        sample = ExplosionSmall;
        volume = 3f;
        lifetime = 5;
        break;
      case EffectName.ExplosionBig:
        sample = ExplosionBig;
        volume = 4f;
        lifetime = 10;
        break;
      case EffectName.ExplosionHuge:
        sample = ExplosionHuge;
        volume = 4f;
        lifetime = 10;
        break;
      case EffectName.ExplosionSmallPlayer:
        sample = ExplosionSmallPlayer;
        lifetime = 5;
        break;
      case EffectName.ExplosionBigPlayer:
        sample = ExplosionBigPlayer;
        lifetime = 10;
        break;
      case EffectName.Flare:
        sample = Flare;
        // Flares face straight down.
        quat = Quaternion.LookRotation(Vector3.down);
        volume = 2f;
        lifetime = 5;
        break;
      default:
        break;
    }

    // Only TurretSpark on a non-AIAirForce leaves sample null here.
    if (sample != null)
    {
      var newsample = Instantiate(sample.gameObject, position, quat);
      var sampleFX = newsample.GetComponent<SpecialEffectSample>();
      sampleFX.Velocity = velocity;

      sampleFX.Volume = volume;
      newsample.SetActive(true);
      // Schedules the clone's destruction after the case's lifetime, e.g. 10 s for SmokeBlack.
      Destroy(newsample, lifetime);
      return newsample;
    }
    else
      return null;
  }
  /// <summary>
  /// Same as the main overload with zero velocity, so the effect stays where it spawned.
  /// </summary>
  public GameObject ShowFXOn(EffectName effectName, Transform goalBody)
  {
    return ShowFXOn(effectName, goalBody, Vector3.zero);
  }
  /// <summary>
  /// Parents the effect to the target so it follows the body.
  /// </summary>
  public void PutFXOn(EffectName effectName, Transform goalBody)
  {
    ShowFXOn(effectName, goalBody).transform.SetParent(goalBody);
  }


}
