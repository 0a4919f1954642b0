using UnityEngine;

//bruit entendu par les gardes : ceux qui ne sont ni assommés ni en alerte viennent voir
public class SoundEcho : MonoBehaviour
{
    public float radius = 5f;
    public float lifeTime = 2f;

    //le rayon est donné juste après l'instanciation, le bruit part donc au Start
    void Start()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius, Utils.guardMask);
        foreach (Collider c in colliders)
        {
            Ia guard = c.GetComponent<Ia>();
            if (guard != null && !guard.IsKO() && !guard.IsAlerted())
            {
                guard.SetWonderState(transform.position);
            }
        }
        Destroy(gameObject, lifeTime);
    }
}
