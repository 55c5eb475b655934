/*
 * Plays one spawned effect's sound and moves it by Velocity each physics step. When
 * SoundProbabality wins, a random clip is picked first. Pitch is randomized to 0.9–1.1 and the set
 * Volume is used.
 */
using UnityEngine;

public class SpecialEffectSample : MonoBehaviour
{
  internal Vector3 Velocity;  // 每个特效都带有.Velocity，当生成动画的时候，会续期给flyer一个最初速度
  internal float Volume = 1;
  /// <summary>
  /// When the roll fails, no new clip is picked, but the source still plays with whatever clip it
  /// already has.
  /// </summary>
  public float SoundProbabality = 1;
  public AudioClip[] Clips;

  void Awake()
  {
    AudioSource aSource = GetComponent<AudioSource>();
    if (aSource != null)
    {
      if (Clips != null)
      {
        if (Random.Range(0, 1f) < SoundProbabality)
          foreach (var c in Clips)
            aSource.clip = Clips[Random.Range(0, Clips.Length)];
      }
      aSource.pitch = Random.Range(0.9f, 1.1f);
      aSource.volume = Volume;
      aSource.Play();
    }
  }
  void FixedUpdate()
  {
    var dt = Time.fixedDeltaTime;
    transform.position += Velocity * dt;
  }
}
