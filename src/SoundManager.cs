/*
 * Plays audio clips through a fixed pool of AudioSource components and holds the music and effect
 * volumes with their on/off switches. Awake only subscribes; once UnitPool.OnAllUnitsLoad fires,
 * Initialize reads the stored volumes from prefs, applies them through the volume setters and
 * builds the name-to-clip map, so PlaySingle by name finds nothing before then. Volumes are kept
 * in prefs as an inverted 0–100 integer, written by SaveVolumeToPrefs and decoded in Initialize.
 */
using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Играет звуки. Настройки громкости и т.д.
/// </summary>
[RequireComponent(typeof(AudioNames))]
public class SoundManager : MonoBehaviour
{
    #region Data

    private static SoundManager instance = null;
    public AudioSource musicSource;
    public AudioSource birdsSource;
    public AudioSource[] gameSounds;
    public List<AudioClip> audioClipArray;
    public float musicVolume;
    public float soundVolume;
    private bool _playSoundEfx;
    private bool _playSoundMusic;
    /// <summary>
    /// Keyed by clip name and rebuilt in Initialize from audioClipArray, so it stays empty until
    /// that runs.
    /// </summary>
    private Dictionary<string, AudioClip> AudioClips = new Dictionary<string, AudioClip>();
    private AudioNames audioNames;
    /// <summary>
    /// Scale between the 0..1 volume and the integer kept in prefs.
    /// </summary>
    private const int volumeCoefficient = 100;

    #endregion

    #region Methods

    public static SoundManager Instance
    {
        get
        {
            // Searches the scene only while nothing is cached; after that the found reference is
            // reused.
            if (instance == null)
                instance = FindObjectOfType<SoundManager>();
            return instance;
        }
    }

    /// <summary>
    /// Включить\выключить саундэффекты
    /// </summary>
    public bool IsPlaySoundEfx
    {
        get { return _playSoundEfx; }
        set
        {
            // Without the birds source the flag is left unchanged and no source is muted.
            if (birdsSource == null)//игнорируем невалидный вызов
                return;
            _playSoundEfx = value;
            foreach (var audioSource in gameSounds)
            {
                // Effects are silenced by muting, so their volume values are kept.
                audioSource.mute = !_playSoundEfx;
            }

            birdsSource.mute = !_playSoundEfx;
        }
    }

    /// <summary>
    /// Включить\выключить музыку 
    /// </summary>
    public bool IsPlaySoundMusic
    {
        get { return _playSoundMusic; }
        set
        {
            if (musicSource == null)//игнорируем невалидный вызов
                return;
            _playSoundMusic = value;
            // Music is switched by disabling the source, not by muting it.
            musicSource.enabled = _playSoundMusic;
        }
    }

    /// <summary>
    /// Сохранить текущие значенмя громкости в префы
    /// </summary>
    public void SaveVolumeToPrefs()
    {
        // Stores the inverse of the volume: 0.75 gives 100 - 75 = 25, full volume gives 0, and a
        // switched-off channel is stored as 100 whatever its volume.
        var valueSoundEfx = IsPlaySoundEfx ? volumeCoefficient - (int)(soundVolume * volumeCoefficient) : volumeCoefficient;
        var valueSoundMusic = IsPlaySoundMusic ? volumeCoefficient - (int)(musicVolume * volumeCoefficient) : volumeCoefficient;

        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.PlaySoundEfx, valueSoundEfx);
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.PlaySoundMusic, valueSoundMusic);
    }

    /// <summary>
    /// Music volume
    /// </summary>
    /// <param name="volume"></param>
    public void SetMusicVolume(float volume)
    {
        // Only the upper bound is clamped; a volume of zero or below turns music off on the next
        // line.
        musicVolume = Mathf.Min(volume, 1);
        musicSource.volume = musicVolume;

        IsPlaySoundMusic = musicVolume > 0;

    }

    /// <summary>
    /// Snd efx volume
    /// </summary>
    /// <param name="volume"></param>
    public void SetSoundsVolume(float volume)
    {
        soundVolume = Mathf.Min(volume, 1);
        birdsSource.volume = soundVolume;

        foreach (var audioSource in gameSounds)
        {
            audioSource.volume = soundVolume;
        }

        // Effects count as off once their volume reaches zero.
        IsPlaySoundEfx = soundVolume > 0;
    }

    /// <summary>
    /// Игать звук по названию
    /// </summary>
    /// <param name="clip">Название клипа</param>
    public void PlaySingle(string clip)
    {
        // Names not in the map are ignored without a message.
        if (AudioClips.ContainsKey(clip))
        {
            PlaySingle(AudioClips[clip]);
        }
    }

    /// <summary>
    /// Играть заданный звук
    /// </summary>
    /// <param name="clip">Звук</param>
    public void PlaySingle(AudioClip clip)
    {
        AudioSource audioSource = new AudioSource();
        // The first idle source in array order is used.
        foreach (var source in gameSounds)
        {
            if (!source.isPlaying)
            {
                audioSource = source;
                audioSource.clip = clip;
                audioSource.PlayOneShot(clip);

                return;
            }
        }

        // When every source is busy, priorities from AudioNames decide, with a higher number
        // winning; a clip with priority 0 never interrupts anything.
        var priority = audioNames.GetAudioPriority(clip.name);
        int MinPriorityK = priority;
        if (priority == 0)
        return;
        foreach (var source in gameSounds)
        {
            // A busy source whose clip has the same priority gets the new clip layered on with
            // PlayOneShot, without being stopped; otherwise the source with the lowest priority
            // below the new clip's is remembered.
            if (priority == audioNames.GetAudioPriority(source.clip.name))
            {
                audioSource = source;
                audioSource.clip = clip;
                audioSource.PlayOneShot(clip);
                return;
            }
            else if (MinPriorityK > audioNames.GetAudioPriority(source.clip.name))
            {
                audioSource = source;
                MinPriorityK = audioNames.GetAudioPriority(source.clip.name);
            }
        }
        // Example: new priority 3 against busy sources at 5, 1 and 2 leaves MinPriorityK at 1, so
        // that source is stopped and reused; against 5 and 4 nothing is lower, so the clip is not
        // played.
        if (MinPriorityK < priority)
        { 
            audioSource.Stop();
            audioSource.clip = clip;
            audioSource.PlayOneShot(clip);
        }
        
        return;
    }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        Subscribe();
    }

    private void Subscribe()
    {
        UnitPool.OnAllUnitsLoad += Initialize;
    }

    private void Unscribe()
    {
        UnitPool.OnAllUnitsLoad -= Initialize;
    }

    private void Initialize()
    {
        // Unsubscribes first so the setup runs only once even if the event fires again.
        Unscribe();
        audioNames = GetComponent<AudioNames>();
        var valueSoundMusic = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.PlaySoundMusic);
        var valueSoundEfx = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.PlaySoundEfx);

        // Decodes the stored value: 25 gives (100 - 25) / 100 = 0.75.
        musicVolume = (volumeCoefficient - valueSoundMusic) / (float)volumeCoefficient;
        soundVolume = (volumeCoefficient - valueSoundEfx) / (float)volumeCoefficient;
        SetMusicVolume(musicVolume);
        SetSoundsVolume(soundVolume);
        // A stored 100 means the channel was saved as off.
        IsPlaySoundEfx = valueSoundEfx != 100;
        IsPlaySoundMusic = valueSoundMusic != 100;

        birdsSource.Play();

        AudioClips = new Dictionary<string, AudioClip>();

        if (audioClipArray != null)
        {
            foreach (var audioClip in audioClipArray)
            {
                // Dictionary.Add throws if two clips share a name.
                AudioClips.Add(audioClip.name, audioClip);
            }
        }
    }

    #endregion

    #region Editor Methods

    [ContextMenu("Update Audio List")]
    public void LoadAudioClips()
    {
    }

    #endregion
}
