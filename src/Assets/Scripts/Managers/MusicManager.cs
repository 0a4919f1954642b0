/*
 * Keeps a set of music requests keyed by clip name, each with a priority, and plays only the
 * highest-priority one on this object's AudioSource. Add and Remove calls recompute that choice.
 * Update then fades the current clip out, swaps in the new one and eases its volume up toward the
 * target. Playback pauses while the game is in the Menu state. Timing uses real time rather than
 * scaled game time.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{
    private class Music
    {
        public AudioClip clip;
        public string    name;
        public int       priority;
        public bool      loop;
        public float     localVolume;
    }

    /// <summary>
    /// Entry chosen by UpdateHighestMusic, or null when nothing qualifies. Update fades toward it.
    /// </summary>
    private Music highestMusic = null;

    public static MusicManager Get()
    {
        GameObject o = GameObject.FindGameObjectWithTag("MusicManager");
        if (o == null)
        {
            o = Instantiate(Resources.Load("Prefabs/Utils/Managers/musicManager")) as GameObject;
        }

        return o.GetComponent<MusicManager>();
    }

    #region private

    /// <summary>
    /// Keyed by clip name, so a clip can be registered only once.
    /// </summary>
    private Dictionary<string, Music> musics = new Dictionary<string, Music>();
    private float lastTime = 0.0f; 

    #endregion
    
    
    public float correctionFactor = 0.4f;
    
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Music volume then ignores the listener's global volume and is set only through the
        // volume math in Update.
        GetComponent<AudioSource>().ignoreListenerVolume = true;
        lastTime = Time.realtimeSinceStartup;
        
        // Base track at priority 0, heard whenever no higher request is registered.
        AddMusic("oceanTheme", 0);
    }

    /// <summary>
    /// Only a strictly greater priority replaces the current pick, so ties keep the first key
    /// enumerated. Since max starts at -1, an entry with a negative priority is never chosen.
    /// </summary>
    private void UpdateHighestMusic()
    {
        int max = -1;
        string highestName = string.Empty;
        
        foreach (string k in musics.Keys)
        {
            if (musics[k].priority > max)
            {
                highestName = k;
                max = musics[k].priority;
            }
        }
        
        
        if (highestName != string.Empty)
        {
            highestMusic = musics[highestName];
        }
        else
        {
            highestMusic = null;
        }
    }
    public void AddMusic(string name, int priority)
    {   
        AddMusic(name,priority,true);
    }
    
    public void AddMusic(string name, int priority, bool loop)
    {   
        // A clip missing from Resources yields null, and the overload below ignores it.
        AudioClip clip = Resources.Load("Musics/" + name) as AudioClip;
        
        AddMusic(clip,priority,loop);
    }
    
    public void AddMusic(AudioClip clip, int priority)
    {   
        AddMusic(clip,priority, true);
    }
    
    public void AddMusic(AudioClip clip, int priority, bool loop)
    {
        if (clip != null)
        {
            // A second add of the same clip name is ignored and does not change its priority or
            // loop flag.
            if (!musics.ContainsKey(clip.name))
            {
                Music m = new Music( );
                m.name = clip.name;
                m.priority = priority;
                m.clip = clip;
                m.loop = loop;
                m.localVolume = 1;

                if (m.clip != null)
                {   
                    musics.Add(clip.name, m);
                    Debug.Log("AddMusic " + clip.name);
                }
            }
        }
        UpdateHighestMusic();
    }
    
    /// <summary>
    /// Unknown names are ignored, but the highest entry is still recomputed.
    /// </summary>
    public void RemoveMusic(string name)
    {   
        Debug.Log("RemoveMusic " + name);
        if (musics.ContainsKey(name))
        {
            musics.Remove(name);
        }
        
        UpdateHighestMusic();
    }
    
    public void RemoveMusic(AudioClip clip)
    {
        RemoveMusic(clip.name);
    }

    public void RemoveAllMusics()
    {
        musics.Clear();
        UpdateHighestMusic();
    }
    // Update is called once per frame
    void Update ()
    {
        float fadeTime = 2.0f;
        
        // Real seconds since the last Update, so fades still advance when the time scale is 0.
        float delta_ = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
        if (GameManager.GetGameState() == GameManager.GameState.Menu)
        {
            if (GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().Pause();
            }
        }
        else
        {
            if (!GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().Play();
            }
        }
        
        if (highestMusic == null)
        {
            // Fades at 1/fadeTime per second, so full volume reaches silence in 2 seconds. At zero
            // the clip is cleared.
            GetComponent<AudioSource>().volume -=  delta_ / fadeTime;
            if (GetComponent<AudioSource>().volume <= 0)
            {
                GetComponent<AudioSource>().volume = 0;
                GetComponent<AudioSource>().clip = null;
            }
        }
        else if (GetComponent<AudioSource>().clip != highestMusic.clip)
        {
            GetComponent<AudioSource>().volume -=  delta_ / fadeTime;
            if (GetComponent<AudioSource>().volume <= 0)
            {
                GetComponent<AudioSource>().volume = 0;
                // The clip is swapped only at zero volume, then the branch below fades it back in.
                GetComponent<AudioSource>().clip = highestMusic.clip;
                GetComponent<AudioSource>().loop = highestMusic.loop;
                Debug.Log("Play " + highestMusic.name + " " + highestMusic.loop);
                GetComponent<AudioSource>().Play();
            }
        }
        else
        {
            // Eases toward master volume × correctionFactor × the entry's localVolume. At 60 fps,
            // delta_ × 5 ≈ 0.083 closes about 8% of the gap each frame.
            GetComponent<AudioSource>().volume = Mathf.Lerp(GetComponent<AudioSource>().volume,MasterManager.Get().currentMusicVolume * correctionFactor * musics[GetComponent<AudioSource>().clip.name].localVolume, delta_ * 5);
        }
    }


    public void Play()
    {
        GetComponent<AudioSource>().Play();
    }
}
