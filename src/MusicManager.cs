/*
 * Keeps one music player alive across scene loads: the first instance becomes SharedInstance, and
 * any later copy destroys its own object in Awake.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
    public AudioSource audioSource;

    private static MusicManager sharedInstance = null;

    public static MusicManager SharedInstance {
        get {
            return sharedInstance;
        }
    }
    
    private void Awake() {
        if (sharedInstance != null && sharedInstance != this) {
            Destroy(gameObject);
            return;
        }
        
        sharedInstance = this;
        audioSource = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }
    
    public void Play() {
        // Does nothing while muted or already playing, so repeat calls do not restart the track;
        // the volume is read from PlayerData at each start.
        if (PlayerData.SharedInstance.musicVolume > 0 && !audioSource.isPlaying) {
            audioSource.volume = PlayerData.SharedInstance.musicVolume;
            audioSource.Play();
        }
    }
    
    public void Stop() {
        audioSource.Stop();   
    }
}
