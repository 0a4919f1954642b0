/*
 * Gives each crowd member a random look on Start. Four shader colors on its child mesh's material
 * are drawn from fixed HSV ranges, and its uniform scale varies by up to five percent.
 */
using UnityEngine;

public class Crowd : MonoBehaviour {

    /// <summary>
    /// Each HSV and alpha component is drawn uniformly between its min and max; equal bounds, such
    /// as 1,1 for alpha, fix that component.
    /// </summary>
    private Color RandomColor(float hMin, float hMax, float sMin, float sMax, float vMin, float vMax, float aMin, float aMax) {
        return Utils.ColorFromHSV(Random.Range(hMin,hMax),
                                  Random.Range(sMin,sMax),
                                  Random.Range(vMin,vMax),
                                  Random.Range(aMin,aMax)
                                  );
    }


    // Use this for initialization
    void Start () {
        Material mat = GetComponentInChildren<MeshRenderer>().material;
        mat.SetColor("_ColorTorso", RandomColor(200f,250f,0,1,0,0.9f,1,1));
        mat.SetColor("_ColorSkin", RandomColor(0,30,0.3f,0.6f,0.3f,0.6f,1,1));
        mat.SetColor("_ColorLeg", RandomColor(200f,250f,0f,1f,0,0.8f,1,1));
        mat.SetColor("_ColorHair", RandomColor(0,60,0f,1,0,0.8f,1,1));

        transform.localScale = Vector3.one * Random.Range(0.95f,1.05f);
    }
	
	// Update is called once per frame
	void Update () {

	}
}
