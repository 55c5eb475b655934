/*
 * Support fighter adding only a SatRotationSpeed setting to AbstractFighter.
 */
using UnityEngine;

public class SupportFighter : AbstractFighter
{
  public float SatRotationSpeed = 50;
}
