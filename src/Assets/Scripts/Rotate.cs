/*
 * Spins the object about its local forward axis at 100 degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	private void Update()
	{
		transform.Rotate(Vector3.forward, Time.deltaTime * -100);
	}
}
