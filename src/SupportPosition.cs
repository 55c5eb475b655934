/*
 * A slot for one support fighter. It counts as occupied while a live fighter holds it, so a dead
 * fighter's slot can be taken again by Occupy, which links the fighter and slot both ways.
 */
using UnityEngine;

public class SupportPosition : MonoBehaviour 
{
  public bool IsOccupied
  {
    get
    {
      return (MyFighter!=null) && !MyFighter.IsDead;
    }
  }
  AIAirForce MyFighter;
  void Start()
  {
    GetComponent<MeshRenderer>().enabled = false;
  }
  public bool Occupy(AIAirForce myFighter)
  {
    if (!IsOccupied)
    {
      MyFighter = myFighter;
      MyFighter.MySupportPos = this;
      return true;
    }
    else
      return false;
  }
  public void UnOccupy()
  {
    MyFighter.MySupportPos = null;
    MyFighter = null;
  }
}
