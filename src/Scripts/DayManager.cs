/*
 * Runs a repeating day–night cycle. Each LateUpdate advances normalizedTime by a share of period
 * and derives night, dawn and dusk blend factors from it. It pushes those factors into the skybox,
 * cloud and local-sky materials, ambient light, fog, lens flare and glow materials. It also swings
 * sun and moon pivots around the camera's ground position and sets their light intensities and
 * colors from the global SkyPreset, mixed toward an optional local preset by localSkyBlend. Start
 * caches child transforms, lights and materials, and LateUpdate re-runs it until a
 * MainCamera-tagged object exists.
 */
using UnityEngine;

public class DayManager : MonoBehaviour
{
    /// <summary>
    /// Position in the cycle, kept in 0..1 by wrapping; with the default transition time, 0.35–0.65
    /// is full day and 0.85 through 0.15 is full night.
    /// </summary>
    public float normalizedTime;

	/// <summary>
	/// Seconds per full cycle: with 60, each second adds 1/60 to normalizedTime.
	/// </summary>
	public float period = 60.0F;
	/// <summary>
	/// Width, as a fraction of the cycle, of the night-to-day ramp centered on 0.25 and the
	/// day-to-night ramp centered on 0.75; 0.2 gives ramps 0.15–0.35 and 0.65–0.85.
	/// </summary>
	public float normalizedTransitionTime = 0.2F;
	public float sunScale = 100.0F;
	public float sunDistance = 700.0F;
	public float moonScale = 150.0F;
	public float moonDistance = 700.0F;
	public float sunAngleY;
	public float moonAngleY;
	/// <summary>
	/// Applied as the local Y rotation of subSun and subMoon; a nonzero value gives their offset an
	/// X component that the pivot's X rotation never changes, so the orbit no longer passes
	/// overhead.
	/// </summary>
	public float sunZenithDistance;
	public float moonZenithDistance;
	
	public GameObject skyPresetGameObject;
	public Material skyboxMaterial = null;
	public Material cloudMaterial = null;
	private SkyPreset sky = null;
	
	public GameObject localSkyPresetGameObject;
	/// <summary>
	/// 0 shows only the global sky and 1 only the local preset; it serves as the alpha of the local
	/// materials, as 1 minus the alpha of cloudMaterial, and as the lerp weight for lights, fog and
	/// flare.
	/// </summary>
	public float localSkyBlend;
	private SkyPreset localSky;
	public Material localSkyMaterial = null;
	public Material localCloudMaterial = null;
	
	public Material fogMaterial = null;
	
	public bool outside = true;
	
	[HideInInspector] public float globalLightPower;
	public Material[] globalLightMaterial;

	// Cached transforms
	private GameObject mainCamera = null;
	private Transform sun;
	private Transform moon;
	private Transform subSun;
	private Transform subMoon;
	private Light sunLight;
	private Light sunBackLight;
	private Light moonLight;
	private Light moonBackLight;
	/// <summary>
	/// Recomputed every frame by mixing the global and local presets, so values set elsewhere do
	/// not last.
	/// </summary>
	private float sunMaxIntensity;
	private float sunMaxBackIntensity;
	private float moonMaxIntensity;
	private float moonMaxBackIntensity;

	private Material sunMaterial;
	private Material moonMaterial;
	/// <summary>
	/// 1 at night, 0 by day, ramping linearly through the transitions.
	/// </summary>
	private float blend;
	/// <summary>
	/// Sine bumps that go 0 → 1 → 0 over the fixed windows 0.65–0.85 and 0.15–0.35, whatever
	/// normalizedTransitionTime is.
	/// </summary>
	private float blendDusk;
	private float blendDawn;
	private LensFlare lensFlare;
	
	float GetBlend()
	{
 		return blend;
 	}
	
 	public float GetNightFactor()
	{
 		return blend;
 	}
	
	public float GetDawnFactor()
	{
 		return blendDawn;
 	}
	
	public float GetDuskFactor()
	{
 		return blendDusk;
 	}
	
	/// <summary>
	/// Complement of the night factor, 1 at full day.
	/// </summary>
	public float GetDayFactor()
	{
		return 1 - blend;
	}
	
	// Get the current instance DayManager (or instantiate it if necessary)
	public static DayManager Get()
	{
		// A prefab instance must carry both the DayManager tag and component, otherwise every
		// later call loads another copy.
		GameObject dm = GameObject.FindGameObjectWithTag("DayManager");
		if (!dm)
			dm = (GameObject) Instantiate(Resources.Load("Prefabs/Utils/Managers/dayManager"));
		return dm.GetComponent<DayManager>();
	}
	
	/// <summary>
	/// Makes the preset the local one and copies its tints and cubemaps into both local materials,
	/// which must be assigned. LateUpdate then replaces the _Tint values written here with its
	/// alpha-only tint on the next frame.
	/// </summary>
	public void SetLocalSkyPresetParams(SkyPreset s)
	{
		localSky = s;
		localSkyMaterial.SetColor("_Tint", s.tint);
		localSkyMaterial.SetColor("_TintDay", s.tintDay);
		localSkyMaterial.SetColor("_TintDawn", s.tintDawn);
		localSkyMaterial.SetColor("_TintDusk", s.tintDusk);
		localSkyMaterial.SetColor("_TintNight", s.tintNight);
		// Cube Tex
		localSkyMaterial.SetTexture("_CubeDay", s.day);
		localSkyMaterial.SetTexture("_CubeNight", s.night);
		localSkyMaterial.SetTexture("_CubeDawn", s.dawn);
		localSkyMaterial.SetTexture("_CubeDusk", s.dusk);
		
		// Cloud mat
		localCloudMaterial.SetColor("_Tint", s.tintCloud);
		localCloudMaterial.SetColor("_TintDay", s.tintDayCloud);
		localCloudMaterial.SetColor("_TintDawn", s.tintDawnCloud);
		localCloudMaterial.SetColor("_TintDusk", s.tintDuskCloud);
		localCloudMaterial.SetColor("_TintNight", s.tintNightCloud);
		// Cube Tex
		localCloudMaterial.SetTexture("_CubeCloud", s.cloud);
	}
	
	/// <summary>
	/// Depends on fixed child paths: sun/subSun and moon/subMoon each need a Light, a backLight
	/// child with a Light and a MeshRenderer below, and subSun also needs a LensFlare. Reading
	/// Renderer.material gives per-object material instances, and later color writes go to those.
	/// </summary>
	void Start()
	{
		sun = transform.Find("sun");
		subSun = transform.Find("sun/subSun");
		sunLight = subSun.GetComponent<Light>();
		lensFlare = subSun.GetComponent<LensFlare>();
		sunBackLight = subSun.transform.Find("backLight").GetComponent<Light>();
		sunMaterial = subSun.GetComponentInChildren<MeshRenderer>().material;
		
		moon = transform.Find("moon");
		subMoon = transform.Find("moon/subMoon");
		moonLight = subMoon.GetComponent<Light>();
		moonBackLight = subMoon.transform.Find("backLight").GetComponent<Light>();
		moonMaterial = subMoon.GetComponentInChildren<MeshRenderer>().material;
	
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		
		Debug.Log("Set skybox");
		// Set Skybox
		RenderSettings.skybox = null;	// Force the SkyboxCustom.shader to be loaded correctly...
		
		// skyPresetGameObject must hold a SkyPreset, because LateUpdate reads sky without null
		// checks.
		sky = skyPresetGameObject.GetComponent<SkyPreset>();
		
		if (localSkyPresetGameObject != null)
		{
			localSky = localSkyPresetGameObject.GetComponent<SkyPreset>();
		}
	}
	
	/// <summary>
	/// Runs a full cycle step immediately, which also advances normalizedTime by the current
	/// Time.deltaTime.
	/// </summary>
	public void ForceUpdate()
	{
		LateUpdate();
	}
	
	public void OnLevelWasLoaded(int level)
	{
		// Force the SkyboxCustom.shader to be loaded correctly...
		RenderSettings.skybox = null;
	}
	
	private void UpdateMaterialBlend(Material m)
	{
		m.SetFloat("_Blend", blend);
		m.SetFloat("_BlendDusk", blendDusk);
		m.SetFloat("_BlendDawn", blendDawn);
	}
	
	/// <summary>
	/// Moves from day to night fog by blend, then toward dusk and dawn fog by their bump factors;
	/// since those windows don't overlap, at most one of the last two pulls noticeably.
	/// </summary>
	private Color GetFinalFogColor(SkyPreset s)
	{
		Color c = Color.Lerp(s.fogDay, s.fogNight, blend);
		c = Color.Lerp(c, s.fogDusk, blendDusk);
		c = Color.Lerp(c, s.fogDawn, blendDawn);
		return c;
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		// If no main camera has been found yet, initialization is retried; the frame is skipped
		// while the camera is still missing, since the sun and moon are placed relative to it.
		if (!mainCamera)
			Start();
		
		if (!mainCamera)
			return;
	
		// No time passes and nothing is updated while the game is loading.
		if (GameManager.GetGameState() == GameManager.GameState.Loading)
			return;
		
		// Cycle calculation
		normalizedTime += (Time.deltaTime / period);
		
		// Indoors the clock is pinned at 0.1, which with the default transition time means full
		// night (blend 1), and both pivots are hidden; going outside shows them again.
		if (!outside)
		{
			normalizedTime = 0.1f;
			if (sun.gameObject.activeSelf)
			{
				sun.gameObject.SetActive(false);
				moon.gameObject.SetActive(false);
			}
		}
		else
		{
			if (!sun.gameObject.activeSelf)
			{
				sun.gameObject.SetActive(true);
				moon.gameObject.SetActive(true);
			}
		}
		
		if (normalizedTime > 1.0f)
			normalizedTime -= 1.0f;
		
		// Example with transition 0.2: at normalizedTime 0.25, blend = 1 − (0.25 − 0.15)/0.2 =
		// 0.5; beyond 0.85 no branch matches, so the initial 1 stands.
		blend = 1.0f;
		float endNoon = 0.25f - 0.5f * normalizedTransitionTime;
		float midNoon = 0.25f + 0.5f * normalizedTransitionTime;
		float startMidNight = 0.75f - 0.5f * normalizedTransitionTime;
		float endMidNight = 0.75f + 0.5f * normalizedTransitionTime;
		
		if (normalizedTime < endNoon)
			blend = 1.0f;
		else if (normalizedTime < midNoon)
			blend = 1.0f - (normalizedTime - endNoon) / normalizedTransitionTime;
		else if (normalizedTime < startMidNight)
			blend = 0.0f;
		else if (normalizedTime < endMidNight)
			blend = (normalizedTime - startMidNight) / normalizedTransitionTime;
		
		// Example: normalizedTime 0.75 gives sin((0.75 − 0.65)/0.2·π) = sin(π/2) = 1; outside the
		// window the clamp pins the angle to 0 or π, giving about 0.
		blendDusk = Mathf.Sin((Mathf.Clamp(normalizedTime, 0.65f, 0.85f) - 0.65f) / 0.2f * Mathf.PI);
		blendDawn = Mathf.Sin((Mathf.Clamp(normalizedTime, 0.15f, 0.35f) - 0.15f) / 0.2f * Mathf.PI);
		
		// Skybox
		UpdateMaterialBlend(skyboxMaterial);
		UpdateMaterialBlend(cloudMaterial);
		
		// Local skybox
		if (localSkyMaterial)
		{
			UpdateMaterialBlend(localSkyMaterial);
			localSkyMaterial.SetColor("_Tint", new Color(1, 1, 1, localSkyBlend));
		}
		if(localCloudMaterial)
		{
			UpdateMaterialBlend(localCloudMaterial);
			localCloudMaterial.SetColor("_Tint", new Color(1, 1, 1, localSkyBlend));
		}
		
		// The global clouds fade out as the local ones fade in.
		cloudMaterial.SetColor("_Tint", new Color(1, 1, 1, 1-localSkyBlend));
		
		if (outside)
			RenderSettings.ambientLight = Color.Lerp(sky.ambientLight, sky.nightAmbientLight, blend);
		else
			RenderSettings.ambientLight = new Color(0.15f, 0.15f, 0.15f, 1.0f);
		
		// Lens Flare...
		lensFlare.brightness = Mathf.Clamp(-(blend-0.5f)*2, 0, 1) * sky.lensFlarePower;
		if (localSky)
			lensFlare.brightness = Mathf.Lerp(lensFlare.brightness, Mathf.Clamp(-(blend-0.5f)*2, 0, 1) * localSky.lensFlarePower, localSkyBlend);
		
		// Ambient Light...
		if (normalizedTime < 0.25f)
			globalLightPower = 0.3f * Mathf.Sin((normalizedTime + 0.25f) * Mathf.PI / (0.5f)) + 0.4f;
		else if (normalizedTime < 0.75f)
			globalLightPower = 0.6f * Mathf.Sin((normalizedTime - 0.25f) * Mathf.PI / (0.5f)) + 0.4f;
		else
			globalLightPower = 0.3f * Mathf.Sin((normalizedTime -0.75f) * Mathf.PI / (0.5f)) + 0.4f;
		
		foreach (var m in globalLightMaterial)
		{
			if (m)
			{
				// Grey from black to white by globalLightPower, written both to the main color and
				// to a _TintColor property.
				m.color = Color.Lerp(Color.black, Color.white, globalLightPower);
				m.SetColor("_TintColor",  	Color.Lerp(Color.black, Color.white, globalLightPower));
			}
		}
		
      	// Fog ...
		if (outside)
		{
		 	RenderSettings.fog = true;
      		RenderSettings.fogEndDistance = 1000.0F;
      		RenderSettings.fogStartDistance = 0.0F;
      		RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogColor = GetFinalFogColor(sky);
			
			if (localSky)
				RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, GetFinalFogColor(localSky), localSkyBlend);
			
			fogMaterial.SetColor("_Tint", RenderSettings.fogColor);
		}
		
		// The pivot follows the camera on the ground plane. Its rotation is reset before subSun is
		// placed so that subSun.forward lies in the pivot's own frame; the final rotation then
		// carries subSun around.
		sun.transform.position = new Vector3(mainCamera.transform.position.x, 0, mainCamera.transform.position.z);
		sun.transform.rotation = Quaternion.identity;
		subSun.transform.localRotation = Quaternion.Euler(0, sunZenithDistance, 0);
		subSun.transform.localPosition = -subSun.transform.forward * sunDistance;
		subSun.transform.localScale = new Vector3(sunScale, sunScale, sunScale);
		// The X angle runs from −90 at normalizedTime 0 to 270 at 1; the moon uses −270, so it
		// stays 180 degrees from the sun.
		sun.transform.rotation = Quaternion.Euler(normalizedTime * 360.0F - 90, sunAngleY, 0);
		
		// Moon
		moon.transform.position = new Vector3(mainCamera.transform.position.x, 0, mainCamera.transform.position.z);
		moon.transform.rotation = Quaternion.identity;
		subMoon.transform.localRotation = Quaternion.Euler(0, moonZenithDistance, 0);
		subMoon.transform.localPosition = -subMoon.transform.forward * moonDistance;
		subMoon.transform.localScale = new Vector3(moonScale, moonScale, moonScale);
		moon.transform.rotation = Quaternion.Euler(normalizedTime * 360.0F - 270, moonAngleY, 0);
		
		// Update Light Intensity
		if (!localSky)
			localSky = sky;
		sunMaxIntensity = Mathf.Lerp(sky.sunMaxIntensity, localSky.sunMaxIntensity, localSkyBlend);
		sunMaxBackIntensity = Mathf.Lerp(sky.sunMaxBackIntensity, localSky.sunMaxBackIntensity, localSkyBlend);
		moonMaxIntensity = Mathf.Lerp(sky.moonMaxIntensity, localSky.moonMaxIntensity, localSkyBlend);
		moonMaxBackIntensity = Mathf.Lerp(sky.moonMaxBackIntensity, localSky.moonMaxBackIntensity, localSkyBlend);
		// f = sunMax·moonMax/(sunMax + moonMax) is the intensity both lights share at blend 0.5.
		// Example: sunMax 1 and moonMax 0.5 give f = 1/3; as blend goes 0 → 0.5 → 1, the sun falls
		// 1 → 1/3 → 0 and the moon rises 0 → 1/3 → 0.5.
		float f = (sunMaxIntensity * moonMaxIntensity)/(sunMaxIntensity+moonMaxIntensity);
		float fb = (sunMaxBackIntensity * moonMaxBackIntensity)/(sunMaxBackIntensity+moonMaxBackIntensity);
		if (blend < 0.5f)
		{
			sunLight.intensity = -(sunMaxIntensity-f)/0.5f * blend + sunMaxIntensity;
			moonLight.intensity = blend*f / 0.5f;
			
			sunBackLight.intensity = -(sunMaxBackIntensity-fb)/0.5f * blend + sunMaxBackIntensity;
			moonBackLight.intensity = blend*fb / 0.5f;
		}
		else
		{
			sunLight.intensity  = -f/0.5f * (blend-0.5f) + f;
			moonLight.intensity = ((blend-0.5f)*(moonMaxIntensity-f)) / 0.5f + f;
			
			sunBackLight.intensity = -fb/0.5f * (blend-0.5f) + fb;
			moonBackLight.intensity = ((blend-0.5f)*(moonMaxBackIntensity-fb)) / 0.5f + fb;
		}
		
		// Update Light Color
		Color sunColor = Color.Lerp(sky.sunDayLightColor, sky.sunDawnLightColor, blendDawn);
		sunColor = Color.Lerp(sunColor, sky.sunDuskLightColor, blendDusk);
		
		Color sunColorLocal = Color.Lerp(localSky.sunDayLightColor, localSky.sunDawnLightColor, blendDawn);
		sunColorLocal = Color.Lerp(sunColorLocal, localSky.sunDuskLightColor, blendDusk);
		
		sunLight.color = Color.Lerp(sunColor, sunColorLocal, localSkyBlend);
		
		// Moonlight is white by day and reaches the preset's moon color at full night.
		Color moonColor = Color.Lerp(Color.white, sky.moonLightColor, blend);
		Color moonColorLocal = Color.Lerp(Color.white, localSky.moonLightColor, blend);
		moonLight.color = Color.Lerp(moonColor, moonColorLocal, localSkyBlend);
		
		// Update Sun and Moon
		sunMaterial.color = Color.Lerp(sky.sunColor, localSky.sunColor, localSkyBlend);
		moonMaterial.color = Color.Lerp(sky.moonColor, localSky.moonColor, localSkyBlend);
	}
}
