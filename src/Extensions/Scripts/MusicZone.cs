using UnityEngine;

//zone de musique : tant qu'elle existe, sa musique est proposée au MusicManager avec sa priorité
public class MusicZone : MonoBehaviour
{
    public AudioClip music;
    public int priority;

    private bool started = false;

    //la musique est donnée juste après l'instanciation : on l'ajoute au Start
    void Start()
    {
        started = true;
        Play();
    }

    void OnEnable()
    {
        if (started)
        {
            Play();
        }
    }

    void OnDisable()
    {
        if (music == null)
        {
            return;
        }
        //pas de nouveau MusicManager pendant la destruction d'un niveau
        GameObject musicManager = GameObject.FindGameObjectWithTag("MusicManager");
        if (musicManager != null)
        {
            musicManager.GetComponent<MusicManager>().RemoveMusic(music);
        }
    }

    private void Play()
    {
        if (music != null)
        {
            MusicManager.Get().AddMusic(music, priority);
        }
    }
}
