using UnityEngine;

// A lightning bolt between two points: a broken line that flickers a moment, then goes.
// A bolt that strikes next to the player hurts him.
public class Lightning : MonoBehaviour {

    public int segments = 12;
    public float jitter = 0.05f;
    public float width = 0.5f;
    public float lifeTime = 0.3f;
    public float hitRadius = 2;

    private Vector3 start;
    private Vector3 end;
    private LineRenderer lineRenderer;

    public void SetEnds(Vector3 p1, Vector3 p2) {
        start = p1;
        end = p2;
        lineRenderer = GetComponent<LineRenderer>();
        if (lineRenderer == null) {
            lineRenderer = gameObject.AddComponent<LineRenderer>();
        }
        lineRenderer.SetWidth(width, width);
        Draw();
        Destroy(gameObject, lifeTime);

        if (MasterManager.player != null && Vector3.Distance(MasterManager.player.transform.position, end) < hitRadius) {
            Vector3 dir = Vector3.ProjectOnPlane(MasterManager.player.transform.position - end, Vector3.up).normalized;
            MasterManager.playerControl.Damage(1, dir * 5, GetInstanceID(), "bossLightning");
        }
    }

    void Draw() {
        float offset = jitter * Vector3.Distance(start, end);
        lineRenderer.SetVertexCount(segments + 1);
        for (int i = 0; i <= segments; i++) {
            Vector3 p = Vector3.Lerp(start, end, i / (float)segments);
            if (i > 0 && i < segments) {
                p += Random.insideUnitSphere * offset;
            }
            lineRenderer.SetPosition(i, p);
        }
    }

    void Update() {
        if (lineRenderer != null) {
            Draw();
        }
    }
}
