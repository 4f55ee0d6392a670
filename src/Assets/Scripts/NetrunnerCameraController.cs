using UnityEngine;

public class NetrunnerCameraController : MonoBehaviour
{
	public bool Perspective;
	public float PerspectiveHeight;
	public float PerspectiveDistance;
	public float PerspectiveOffset;

	public Vector3 GetWorldPosFromMouse()
	{
		Vector3 mousePosWorld = Input.mousePosition;
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(mousePosWorld);
		mousePos.y = 0.21f;
		return mousePos;
	}

	private void Update()
	{
	}
}
