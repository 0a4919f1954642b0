using UnityEngine;

//bloc qui s'enfonce tant que le héros est dessus, puis remonte à sa place
public class SinkingBlock : MonoBehaviour
{
    public float depth = 2f;
    public float sinkSpeed = 1f;
    public float riseSpeed = 0.5f;

    private Vector3 initPosition;
    private float lastSinkTime = -1000f;

    void Start()
    {
        initPosition = transform.position;
    }

    //appelé quand le héros marche sur le bloc
    public void SetSink()
    {
        lastSinkTime = Time.time;
    }

    void FixedUpdate()
    {
        bool sinking = Time.time - lastSinkTime < 0.2f;
        if (sinking)
        {
            transform.position = Vector3.MoveTowards(transform.position, initPosition - Vector3.up * depth, sinkSpeed * Time.fixedDeltaTime);
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, initPosition, riseSpeed * Time.fixedDeltaTime);
        }
    }
}
