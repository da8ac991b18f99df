using UnityEngine;

// This class make a audio component from gameObject
[RequireComponent(typeof(AudioSource))]
public class AudioPlay : MonoBehaviour
{
    // This is a single tone class
    public static AudioPlay instance;

    // It contains a music clip of game
    [SerializeField]
    private AudioClip clickClip;
    // It contains a music clip of game
    [SerializeField]
    private AudioClip touchClip;
    // It contains a music clip of game
    [SerializeField]
    private AudioClip foundClip;

    // It give instance of audio class from component
    public AudioSource audio;

    // It make singleton class
    private void Awake()
    {
        // Singleton design pattern
        if (instance == null)
        {
            instance = this;
            // The first instance survives scene loads, so one audio source serves every scene;
            // later copies are destroyed in the branch below.
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
            Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Awake normally sets instance already, so this branch rarely assigns.
        if (instance == null)
        {
            instance = this;
            
        }
        else if (instance != this)
            Destroy(gameObject);

        // The audio source is fetched only here, so PlayClick, PlayTouch and PlayFound must not
        // run before this object's Start.
        audio = GetComponent<AudioSource>();
    }

    // The method is called when player click the words
    public void PlayClick()
    {
        // It play the audio when user click the words
        audio.PlayOneShot(clickClip);
    }

    // The method is called when player touches a wrong word
    public void PlayTouch()
    {
        // It play the touch audio
        audio.PlayOneShot(touchClip);
    }

    // The method is called when player finds a word
    public void PlayFound()
    {
        // It play the found audio
        audio.PlayOneShot(foundClip);
    }
}
