using UnityEngine;

// Settings of a sky that DayManager blends through the day: skybox and cloud cubemaps and tints,
// fog, ambient light, sun and moon colours and light intensities.
public class SkyPreset : MonoBehaviour
{
	// Cube textures
	public Texture day;
	public Texture night;
	public Texture dawn;
	public Texture dusk;
	public Texture cloud;
	
	// Skybox tints
	public Color tint = Color.white;
	public Color tintDay = Color.white;
	public Color tintDawn = Color.white;
	public Color tintDusk = Color.white;
	public Color tintNight = Color.white;
	
	// Cloud tints
	public Color tintCloud = Color.white;
	public Color tintDayCloud = Color.white;
	public Color tintDawnCloud = Color.white;
	public Color tintDuskCloud = Color.white;
	public Color tintNightCloud = Color.white;
	
	// Fog
	public Color fogDay = new Color(0.7f, 0.8f, 0.9f, 1.0f);
	public Color fogDawn = new Color(0.9f, 0.7f, 0.6f, 1.0f);
	public Color fogDusk = new Color(0.9f, 0.6f, 0.5f, 1.0f);
	public Color fogNight = new Color(0.1f, 0.1f, 0.2f, 1.0f);
	
	// Ambient light
	public Color ambientLight = new Color(0.4f, 0.4f, 0.4f, 1.0f);
	public Color nightAmbientLight = new Color(0.15f, 0.15f, 0.25f, 1.0f);
	
	// Sun and moon
	public Color sunColor = Color.white;
	public Color sunDayLightColor = Color.white;
	public Color sunDawnLightColor = new Color(1.0f, 0.8f, 0.6f, 1.0f);
	public Color sunDuskLightColor = new Color(1.0f, 0.6f, 0.4f, 1.0f);
	public Color moonColor = Color.white;
	public Color moonLightColor = new Color(0.6f, 0.7f, 1.0f, 1.0f);
	
	// Light intensities
	public float sunMaxIntensity = 1.0F;
	public float sunMaxBackIntensity = 0.5F;
	public float moonMaxIntensity = 0.5F;
	public float moonMaxBackIntensity = 0.25F;
	public float lensFlarePower = 1.0F;
}
