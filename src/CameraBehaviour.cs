using UnityEngine;

/// <summary>
/// The main camera: follows the player and zooms in or out.
/// </summary>
public class CameraBehaviour : Singleton<CameraBehaviour>
{
	public float zoomedInSize = 5;
	public float zoomedOutSize = 8;
	// Orthographic size units per second.
	public float zoomSpeed = 10;

	Camera cam;
	GameObject player;
	float targetSize;
	float zoomAtTS;

	void Start ()
	{
		cam = GetComponent<Camera> ();
		targetSize = cam.orthographicSize;
	}

	public void SetZoom (bool zoomIn, float delay)
	{
		targetSize = zoomIn ? zoomedInSize : zoomedOutSize;
		zoomAtTS = Time.time + delay;
	}

	void LateUpdate ()
	{
		// A new player is looked up once the old one is gone.
		if (!player)
			player = GameObject.FindWithTag ("Player");
		if (player)
			transform.position = new Vector3 (player.transform.position.x, player.transform.position.y, transform.position.z);
		if (Time.time >= zoomAtTS)
			cam.orthographicSize = Mathf.MoveTowards (cam.orthographicSize, targetSize, zoomSpeed * Time.deltaTime);
	}
}
