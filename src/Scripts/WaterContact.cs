/*
 * Checks each physics step whether a sphere above this object overlaps a water-layer collider and
 * drives water effects from that. Awake instantiates ripple, foam and run-splash effects, and each
 * step keeps them at the object's x,z just above the water point, with emission set from the
 * movement state given to SetParams. First contact while jumping or falling spawns a splash and a
 * sound. A droplet emitter fades out over dropletDuration seconds after the object leaves deep
 * water, and OnDestroy stops emission and destroys the effects ten seconds later.
 */
using UnityEngine;

public class WaterContact : MonoBehaviour
{
	// A water contact class checks if the player is inside
	// the water volume. If this is the case, the proper variables
	// are updated to "show" the player is "in water".
	public float height = 1.6f;
	/// <summary>
	/// The probe sphere's center sits radius + vOffset above the position, so its bottom is at
	/// position + vOffset.
	/// </summary>
	public float radius = 0.3f;
	public float vOffset = 0.0F;
	
	public bool enableTeleport = false;
	
	// member variables
	private Vector3 moveDirection = Vector3.zero;
	private Vector3 waterRef = Vector3.zero;
	private bool isWalking = false;
	private bool isJumping = false;
	private float timeSinceDry = 100.0f;  // Allows to begin the scene with NO water particles displayed
	private float particleMagnitude = 0.0f;
	private float dropletDuration = 20.0f;

	private ParticleSystem[] rippleParticleSystems;	
	private ParticleSystem[] foamParticleSystems;
	private ParticleSystem[] dropletsParticleSystems;
	private ParticleSystem[] runSplashesParticleSystems;

	public GameObject ripples;
	public GameObject foam;
	public GameObject runSplashes;
	
	// Last frame a collision with a liquid has been detected
	private bool lastWaterContact;

	/// <summary>
	/// Callers supply the movement state here; magnitude scales run splashes directly and water
	/// particles as 0.4 + 0.6·magnitude.
	/// </summary>
	public void SetParams(bool walk, bool jump, Vector3 direction, float magnitude)
	{
		isWalking = walk;
		isJumping = jump;
		moveDirection = direction;
		particleMagnitude = magnitude;
	}
	
	/// <summary>
	/// Pushes the dry timer past dropletDuration, so droplets stop on the next step.
	/// </summary>
	public void ReinitDryTime()
	{
		timeSinceDry = 100.0f;
	}
	
	void SetWaterParticlesRate(float f)
	{
		if (ripples != null && rippleParticleSystems != null)
			foreach (ParticleSystem ps in rippleParticleSystems)
				ps.emissionRate = 10.0f * f;
		
		if (foam != null && foamParticleSystems != null)
			foreach (ParticleSystem ps in foamParticleSystems)
				ps.emissionRate = 100.0f * f;
	}
	
	void SetDropletsRate(float f)
	{
		if (dropletsParticleSystems != null)
			foreach (ParticleSystem ps in dropletsParticleSystems)
				ps.emissionRate = 20.0f * f;
	}
	
	void SetRunSplashesRate(float f)
	{
		if (runSplashes && runSplashesParticleSystems != null)
			foreach (ParticleSystem ps in runSplashesParticleSystems)
				ps.emissionRate = 100.0f * f;
	}

	// Use this for initialization
	void Awake()
	{
		if (ripples != null)
		{
			// The prefab field is overwritten with the instance, so later code and OnDestroy act
			// on that copy.
			ripples = Utils.Instantiate(ripples);
			if (enableTeleport)
				TeleportUtils.AddToTeleportList(ripples);
			rippleParticleSystems = ripples.GetComponentsInChildren<ParticleSystem>();
		}
		
		if (foam != null)
		{
			foam = Utils.Instantiate(foam);
			if (enableTeleport)
				TeleportUtils.AddToTeleportList(foam);
			foamParticleSystems = foam.GetComponentsInChildren<ParticleSystem>();
		}
		
		SetWaterParticlesRate(0.0f);
		
		if (runSplashes != null)
		{
			runSplashes = Utils.Instantiate(runSplashes, Vector3.zero, Quaternion.identity);	// Do not attach to camera (still child of character!)
			if (enableTeleport)
				TeleportUtils.AddToTeleportList(runSplashes);
			runSplashesParticleSystems = runSplashes.GetComponentsInChildren<ParticleSystem>();
		}
		SetRunSplashesRate(0.0f);
		
		// The droplets child is optional; without it the droplet rate calls do nothing.
		if (transform.Find("droplets"))
			dropletsParticleSystems = transform.Find("droplets").GetComponentsInChildren<ParticleSystem>();
		SetDropletsRate(0.0f);
	}

	void OnDestroy()
	{
		SetWaterParticlesRate(0.0f);
		Destroy(foam, 10.0f);
		Destroy(ripples, 10.0f);
		
		SetRunSplashesRate(0.0f);
		Destroy(runSplashes, 10.0f);
	}

	// Fixed update 
	void FixedUpdate()
	{
		UpdateCollisions();
		
		//Particle droplets need the water column position
		if (ripples)
			ripples.transform.position = new Vector3(transform.position.x,waterRef.y + 0.01f,transform.position.z);
		
		//Foam particles need the water column position
		if (foam)
			foam.transform.position = new Vector3(transform.position.x,waterRef.y+0.01f,transform.position.z);
		
		if (runSplashes)
			runSplashes.transform.position = new Vector3(transform.position.x, waterRef.y + 0.01f, transform.position.z);
		
		// Example: 5 s after leaving deep water the droplet rate is 20·(1 − 5/20) = 15; from 20 s
		// on it is 0.
		SetDropletsRate(1.0f - Mathf.Clamp(timeSinceDry/dropletDuration, 0.0f, 1.0f));
		
		timeSinceDry += Time.deltaTime;
	}
	
	void UpdateCollisions()
	{
		// Of all overlapping water colliders only the last one returned is used, and its transform
		// position is taken as the water point.
		if (Physics.CheckSphere(transform.position + Vector3.up*(radius+vOffset), radius, Utils.waterMask))
		{
			Collider[] colliders = Physics.OverlapSphere(transform.position + Vector3.up*(radius+vOffset), radius, Utils.waterMask);
			Collider water = null;
			foreach (Collider w in colliders)
				water = w;

			// get water column reference (center point)
			waterRef = water.transform.position;

			// A splash spawns only on the first contact frame, and only when jumping or moving
			// down faster than 1; |moveDirection.y| below 3 picks the smaller droplet prefab.
			if (!lastWaterContact && (isJumping || moveDirection.y < -1.0f))
			{
				// Splash droplets
				Vector3 splPos = new Vector3(transform.position.x, water.transform.position.y, transform.position.z);
				
				if (Mathf.Abs(moveDirection.y) < 3.0f)
					Utils.Instantiate(Resources.Load("Prefabs/Effects/Particles/Water/littleWaterSplashDroplets"), splPos, Quaternion.identity);
				else
					Utils.Instantiate(Resources.Load("Prefabs/Effects/Particles/Water/waterSplashDroplets"), splPos, Quaternion.identity);
				
				// Plays a sound
				Utils.Instantiate(Resources.Load("Prefabs/Utils/waterSplashSound"), splPos, Quaternion.identity);
			}

			// Rates change only from the second consecutive contact frame. With height 1.6, going
			// below water.y − 0.8 resets the dry timer, and water particles emit above water.y −
			// 1.6, except while jumping above water.y − 0.32.
			if (lastWaterContact)
			{
				waterRef = water.transform.position;
				if (transform.position.y < water.transform.position.y - 0.5f * height)
					timeSinceDry = 0.0f;
				
				if (isJumping && transform.position.y > water.transform.position.y - 0.2f * height)
					SetWaterParticlesRate(0.0f);
				else if (transform.position.y > water.transform.position.y - height)
					SetWaterParticlesRate(0.4f + 0.6f * particleMagnitude);	
				else
					SetWaterParticlesRate(0.0f);
			
				// Run Splash particles
				if (isWalking)
					SetRunSplashesRate(particleMagnitude);
				else
					SetRunSplashesRate(0.0f);
			}
			lastWaterContact = true;
		}
		else
		{
			// Leaving the water stops ripples, foam and run splashes at once.
			SetWaterParticlesRate(0.0f);
			SetRunSplashesRate(0.0f);
			lastWaterContact = false;
		}
	}
}
