/*
 * Component whose per-frame Update hook has an empty body.
 */
using UnityEngine;

public class BillboardClouds : MonoBehaviour {
	private void Update () {
	}
}
