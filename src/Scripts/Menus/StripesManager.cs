// Height of the cutscene stripes (letterbox) as a part of the screen height: the HUD is drawn inside them
public static class StripesManager
{
	public static float stripeLengthFactor = 0.0f;
}
