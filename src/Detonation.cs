/*
 * Unity component exposing Detonate, which takes an array of positions.
 */
using UnityEngine;

public class Detonation : MonoBehaviour {
	public void Detonate(Vector3[] locations){}
}
