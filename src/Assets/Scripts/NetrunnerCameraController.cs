/*
 * Camera holder whose one working method projects the mouse through the main camera and pins y to
 * a fixed height.
 */
using UnityEngine;

public class NetrunnerCameraController : MonoBehaviour
{
	public bool Perspective;
	public float PerspectiveHeight;
	public float PerspectiveDistance;
	public float PerspectiveOffset;

	public Vector3 GetWorldPosFromMouse()
	{
		Vector3 mousePosScreen = Input.mousePosition;
		Vector3 mousePosWorld = Camera.main.ScreenToWorldPoint(mousePosScreen);
		mousePosWorld.y = 0.21f;
		return mousePosWorld;
	}

	private void Update()
	{
	}
}
