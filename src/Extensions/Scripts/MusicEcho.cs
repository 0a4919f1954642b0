using UnityEngine;

//écho d'une mélodie jouée à la flûte (type : nom de la mélodie), disparaît après un moment
public class MusicEcho : MonoBehaviour
{
    public string type;
    public float lifeTime = 2f;

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
