/*
 * When the saved PlayMusic value is 0, which is also the value when unset, plays one random song
 * at start.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

    private AudioSource aSource;
    public AudioClip[] songs = new AudioClip[1];

    // Use this for initialization
    void Start()
    {
        aSource = gameObject.GetComponent<AudioSource>();
        int MusicPref = PlayerPrefs.GetInt("PlayMusic");
        if (MusicPref == 0)
        {
            PickSong();
        }
    }

    void PickSong()
    {
        // The integer Range excludes 3, so the index is 0, 1 or 2.
        int randomInt = Random.Range(0, 3);
        aSource.clip = songs[randomInt];
        aSource.Play();
    }
}
