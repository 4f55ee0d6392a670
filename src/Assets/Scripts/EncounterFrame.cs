/*
 * Pulses the flaps colour each frame, green when IsSafe and red otherwise.
 */
using UnityEngine;

public class EncounterFrame : MonoBehaviour
{
	[SerializeField] private GameObject Border;
	[SerializeField] private GameObject Flaps;
	public bool IsSafe; // Green instead of Red

	private void Update()
	{
		// The sine is mapped to 0..1 with a period of pi seconds, so the colour channel swings
		// between 0.5 and 0.7.
		var brightness = (Mathf.Sin(Time.time * 2.0f) * 0.5f + 0.5f);
		var realBrightness = 0.5f + brightness * 0.2f;
		
		var color = new Color {a = 1, b = 0, g = IsSafe ? realBrightness : 0, r = IsSafe ? 0 : realBrightness };

		Flaps.GetComponent<MeshRenderer>().material.color = color;
	}
}
