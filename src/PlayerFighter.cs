/*
 * Holds one player jet's inspector setup: camera anchors, turret and missile mount points, control
 * surfaces, effects and materials. Awake records the model's starting local rotation and each
 * elevator's and flap's starting local Euler angles, and hides the mesh renderers on the turret
 * and missile mount markers. The mounts stay in use only as positions. PlayerFighters.Start fills
 * PrimMissiles and SecMissiles with one spawned hangar missile per mount. PlayerWeapons launches
 * from the same mounts by index.
 */
using UnityEngine;

public class PlayerFighter : AbstractFighter
{
  public Transform FighterModel;
  [Header("Camera Positions")]
  public Transform CamDefaultpos;
  public Transform CamSecPos;
  public Transform[] CamDFCPoses;
  public Texture2D texCockpit;
  public Transform TurretPos;
  public Transform[] PrimMissilePos;
  public Transform[] SecMissilePos;

  /// <summary>
  /// Filled by PlayerFighters.Start with one entry per PrimMissilePos, at the same index, so
  /// PlayerWeapons can hide the hangar missile at the mount it fires from.
  /// </summary>
  internal HangarMissile[] PrimMissiles;
  internal HangarMissile[] SecMissiles;

  public Transform[] Elevators;
  public Transform[] FlapsL;
  public Transform[] FlapsR;

  public Transform WingL;
  public Transform WingR;
  public TrailRenderer[] Trails;

  [Header("Special Effect")]
  public GameObject Smoke;
  public GameObject Fire;
  public Transform[] AfterBurners;
  public ParticleSystem[] Shocks;
  public Material[] EngineMaterials;
  public Material[] AfterBurnMaterials;
  [Header("Elevators & Flaps --------------------------")]
  [Tooltip("[Degree]")]
  public float MaxElevatorAngle = 10;
  public float MaxFlapsAngle = 10;
  public float PitchExaggeration = 1;
  public float RollExaggeration = 1;
  public float RollSaturation = 70;
  /// <summary>
  /// Set once in Awake from transform.localRotation, before any other script's Start can change it.
  /// </summary>
  internal Quaternion InitQuaternion;
  /// <summary>
  /// Each entry matches the same index in Elevators; FlapsL and FlapsR have matching arrays below.
  /// </summary>
  internal Vector3[] InitElevatorsLocalRot;
  internal Vector3[] InitFlapsLLocalRot;
  internal Vector3[] InitFlapsRLocalRot;

  public float AftColorMin = 0.2f;
  public float AftColorMltplyr = 0.3f;

  public float AftMin = 0.3f;
  public float AftMltply = 2;

  [Header("Materials")]
  public MeshRenderer[] MeshRenderers;
  public Material MatHQ;
  public Material MatLQ;
  void Awake()
  {
    // Init
    InitQuaternion = transform.localRotation;

    // Sized from the part arrays so the recording loops below can index both arrays together.
    // Every part array must be assigned in the inspector, or Length fails here.
    InitElevatorsLocalRot = new Vector3[Elevators.Length];
    InitFlapsLLocalRot = new Vector3[FlapsL.Length];
    InitFlapsRLocalRot = new Vector3[FlapsR.Length];

    // Hide turret&missiles
    if (TurretPos.GetComponent<MeshRenderer>() != null)
      TurretPos.GetComponent<MeshRenderer>().enabled = false;
    // Each mount's renderer is turned off only if it has one, so a mount can also be an empty
    // transform.
    foreach (var item in PrimMissilePos)
      if (item.GetComponent<MeshRenderer>() != null)
        item.GetComponent<MeshRenderer>().enabled = false;
    foreach (var item in SecMissilePos)
      if (item.GetComponent<MeshRenderer>() != null)
        item.GetComponent<MeshRenderer>().enabled = false;

    // Record flaps & elevators intitial local rotation
    for (int i = 0; i < Elevators.Length; ++i)
      InitElevatorsLocalRot[i] = Elevators[i].transform.localEulerAngles;
    for (int i = 0; i < FlapsL.Length; ++i)
      InitFlapsLLocalRot[i] = FlapsL[i].transform.localEulerAngles;
    for (int i = 0; i < FlapsR.Length; ++i)
      InitFlapsRLocalRot[i] = FlapsR[i].transform.localEulerAngles;
  }
}
