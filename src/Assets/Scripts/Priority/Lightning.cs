/*
 * Draws a jagged bolt with the object's LineRenderer when SetEnds is called, then destroys the
 * object after lifeTime.
 */
using UnityEngine;

// A lightning bolt between two points: a broken line shown a moment, then gone.
public class Lightning : MonoBehaviour {

    public int segments = 12;
    public float jitter = 0.05f;
    public float lifeTime = 0.3f;

    public void SetEnds(Vector3 start, Vector3 end) {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();
        // Jitter scales with length: a 10 m bolt with jitter 0.05 moves its inner points up to 0.5
        // m, and both ends stay put.
        float offset = jitter * Vector3.Distance(start, end);
        lineRenderer.SetVertexCount(segments + 1);
        for (int i = 0; i <= segments; i++) {
            Vector3 p = Vector3.Lerp(start, end, i / (float)segments);
            if (i > 0 && i < segments) {
                p += Random.insideUnitSphere * offset;
            }
            lineRenderer.SetPosition(i, p);
        }
        Destroy(gameObject, lifeTime);
    }
}
