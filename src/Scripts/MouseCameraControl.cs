using UnityEngine;

public class MouseCameraControl : MonoBehaviour
{
	// Third person camera: it turns around the player with the mouse,
	// keeps its distance unless a wall comes between them, and looks at the player.
	public float distance = 6.0f;
	public float height = 1.5f;			// height of the looked at point above the player's feet
	public float sensitivity = 3.0f;
	public float minPitch = -30.0f;
	public float maxPitch = 70.0f;
	public float startPitch = 15.0f;
	public float closeDistance = 2.0f;	// closer than this the player is faded out
	public float radius = 0.3f;			// size of the camera for the walls

	public Texture2D screenShot;
	[HideInInspector]
	public float proximityFactor = 1.0f;	// 1 when the camera is far enough from the player, down to 0 against it

	// member variables
	private Camera cam;
	private float yaw = 0.0f;
	/// <summary>
	/// In degrees. Positive values lift the camera above the target to look down, from minPitch to
	/// maxPitch.
	/// </summary>
	private float pitch;
	private float currentDistance;

	private float buzzPower = 0.0f;
	private float buzzDuration = 0.0f;
	private float buzzStart = 0.0f;

	private float baseFov;
	private float fovGoal;
	private float fovSpeed = 0.1f;

	private float blur = 0.0f;

	void Awake()
	{
		cam = GetComponent<Camera>();
		baseFov = cam.fieldOfView;
		fovGoal = baseFov;
		pitch = startPitch;
		currentDistance = distance;
	}

	private GameObject GetPlayer()
	{
		if (MasterManager.player != null)
		{
			return MasterManager.player;
		}
		return GameObject.FindGameObjectWithTag("Player");
	}

	// puts the camera behind the player
	public void InitPosition()
	{
		GameObject player = GetPlayer();
		if (player == null)
		{
			return;
		}
		Vector3 forward = player.transform.forward;
		// Yaw 0 looks along +z; a forward of (1, 0, 0) gives 90, and back then puts the camera
		// behind the player.
		yaw = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
		pitch = startPitch;
		currentDistance = distance;
		UpdateCamera();
	}

	public void SetBlur(float amount)
	{
		blur = amount;
	}

	// shakes the camera, the shake fades out over its duration
	public void SetBuzz(float power, float duration)
	{
		buzzPower = power;
		buzzDuration = duration;
		buzzStart = Time.time;
	}

	// the field of view eases to fov at this speed while it is asked for, then back to its normal value
	public void SetFov(float fov, float speed)
	{
		fovGoal = fov;
		fovSpeed = speed;
	}

	public void TakeScreenshot()
	{
		TakeScreenshot(Screen.width, Screen.height);
	}

	public void TakeScreenshot(int width, int height)
	{
		// The previous texture is destroyed first, since a replaced Texture2D is not freed with
		// its reference.
		Destroy(screenShot);
		screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
		screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		screenShot.Apply();
	}

	public void UpdateCamera()
	{
		GameObject player = GetPlayer();
		if (player == null)
		{
			return;
		}

		// Outside play, the camera still follows the player, keeping its last angles.
		if (GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() == GameManager.InGameState.Play)
		{
			yaw += MasterManager.input.GetAxis("Mouse X") * sensitivity;
			// PlayerPrefs.GetFloat gives 0 for a key never set, which stops vertical look; a
			// negative factor inverts it.
			pitch -= MasterManager.input.GetAxis("Mouse Y") * sensitivity * PlayerPrefs.GetFloat("CameraYFactor");
			pitch = Mathf.Clamp(pitch, minPitch, maxPitch);
		}

		Vector3 target = player.transform.position + Vector3.up * height;
		Vector3 back = Quaternion.Euler(pitch, yaw, 0.0f) * -Vector3.forward;

		// a wall between the player and the camera brings the camera in at once, it goes back out smoothly
		float wantedDistance = distance;
		RaycastHit hit;
		// The cast runs from the looked-at point outward, so the radius keeps the whole camera
		// sphere off the wall.
		if (Physics.SphereCast(target, radius, back, out hit, distance, Utils.cameraCastMask))
		{
			wantedDistance = hit.distance;
		}
		if (wantedDistance < currentDistance)
		{
			currentDistance = wantedDistance;
		}
		else
		{
			// Each call closes 10% of the gap, so it depends on frame rate. Going from 2 back out
			// to 6, the next call gives 2.4.
			currentDistance = Mathf.Lerp(currentDistance, wantedDistance, 0.1f);
		}
		// For example, 1 unit away with closeDistance 2 gives 0.5.
		proximityFactor = Mathf.Clamp(currentDistance / closeDistance, 0.0f, 1.0f);

		transform.position = target + back * currentDistance;
		transform.LookAt(target);

		// Zero duration makes this false, so the division below never runs with 0.
		if (Time.time < buzzStart + buzzDuration)
		{
			// Falls linearly to 0: power 1 with duration 2 gives 0.75 after 0.5 s.
			float buzz = buzzPower * (1.0f - (Time.time - buzzStart) / buzzDuration);
			// Added after LookAt, so the shake moves the camera without turning it back to the
			// target.
			transform.position += Random.insideUnitSphere * buzz;
		}

		cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovGoal, fovSpeed);
		// Reset every call, so SetFov has to be called each frame to hold a field of view.
		fovGoal = baseFov;
	}
}
