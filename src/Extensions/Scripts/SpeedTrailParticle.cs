using UnityEngine;

//trait de vitesse posé sur la trajectoire du héros : il reste orienté vers lui puis disparaît
public class SpeedTrailParticle : MonoBehaviour
{
    public Transform target;
    public float lifeTime = 1f;

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    void Update()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.LookAt(target.position);
    }
}
