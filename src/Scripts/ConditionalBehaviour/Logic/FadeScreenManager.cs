/*
 * Draws a full-screen texture in OnGUI with an alpha that ramps over fadeLength seconds: FadeOut
 * takes the screen from clear to opaque, and FadeIn takes it from opaque back to clear. Get finds
 * the object tagged FadeScreenManager or instantiates the prefab, and that object is kept across
 * scene loads.
 */
using UnityEngine;

public class FadeScreenManager : MonoBehaviour
{
  public Texture2D fadeScreen;
  private float timeStart;
  private bool fadingOut;
  private float fadeFactor;
  public float fadeLengthDefault = 1f;
  [HideInInspector] public float fadeLength = 1f;
  public float fadeBlackTime = 1f;


  void Start ()
  {
    timeStart = Time.time;
    UnityEngine.Object.DontDestroyOnLoad(gameObject);
  }

  public float GetFactor ()
  {
    return fadeFactor;
  }

  static public FadeScreenManager Get ()
  {
    GameObject managerObj = GameObject.FindGameObjectWithTag("FadeScreenManager");
    if (managerObj == null)
      managerObj = (GameObject) Instantiate(Resources.Load("Prefabs/Utils/Managers/fadeScreenManager"));

    return managerObj.GetComponent<FadeScreenManager>();
  }

  public void FadeOut ()
  {
    FadeOut(this.fadeLengthDefault);
  }

  public void FadeOut (float length)
  {
    fadeLength = length;
    fadingOut = true;
    timeStart = Time.time;
  }

  public void FadeIn ()
  {
    FadeIn(this.fadeLengthDefault);
  }

  public void FadeIn (float length)
  {
    fadeLength = length;
    fadingOut = false;
    // The ramp starts fadeBlackTime seconds late, so the screen stays fully opaque that long
    // first.
    timeStart = Time.time + this.fadeBlackTime;
  }

  void OnGUI ()
  {
    GUI.depth = 5;
    // With FadeIn(2) and fadeBlackTime 1, t is negative for the first second and clamps to 0,
    // giving alpha 1. It reaches 1 two seconds later, giving alpha 0.
    float t = (Time.time - timeStart) / fadeLength;

    t = Mathf.Clamp(t, 0f, 1f);

    if (fadingOut)
    {
      GUI.color = new Color(1f, 1f, 1f, t);
      // In both branches fadeFactor is 1 when the screen is clear and 0 when it is opaque.
      fadeFactor = 1f - t;
    }
    else
    {
      GUI.color = new Color(1f, 1f, 1f, 1f - t);
      fadeFactor = t;
    }

    // w/ padding to prevent flicker on edge during screen shakes
    GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeScreen, ScaleMode.StretchToFill);
  }
}
