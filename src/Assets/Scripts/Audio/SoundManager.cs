/*
 * Plays music, sound effects and voice-overs through one lazily created component that survives
 * scene loads and owns three AudioSources made in Awake: a looping one for music, one for effects
 * and one for voice. Clips are loaded from Resources by path on first request and kept in a cache,
 * a null result included. The mute properties silence the sources and mirror the choice into the
 * real player's settings, saving them when they change.
 */
using System.Collections.Generic;
using UnityEngine;

// Music (looped), sound effects and voice-overs, each on its own AudioSource.
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Music volume while a dialog muffles it; Lowpass(false) restores full volume 1.
    /// </summary>
    private const float LOWPASS_VOLUME = 0.5f;

    private static SoundManager _instance;

    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private AudioSource _music;
    private AudioSource _sfx;
    private AudioSource _voice;
    private bool _muteMusic;
    private bool _muteSfx;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Awake runs during AddComponent, so the three sources exist before Instance
                // returns.
                _instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    // Resource path of the track now playing, null when none.
    public string CurrentMusic { get; private set; }

    public bool IsMusicPlaying
    {
        get { return CurrentMusic != null; }
    }

    void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        _sfx = gameObject.AddComponent<AudioSource>();
        _voice = gameObject.AddComponent<AudioSource>();
    }

    // The choice is the player's setting: a change is written to the Player and saved.
    public bool MuteMusic
    {
        get { return _muteMusic; }
        set
        {
            _muteMusic = value;
            _music.mute = value;
            // The Player stores the opposite sense, enabled rather than muted, so equality here
            // means the saved setting disagrees and must be flipped and saved; setting the same
            // value twice writes nothing.
            if (Alpha.Player.RealPlayer.MusicEnabled == value)
            {
                Alpha.Player.RealPlayer.MusicEnabled = !value;
                Alpha.Player.RealPlayer.SaveToFile();
            }
        }
    }

    public bool MuteSfx
    {
        get { return _muteSfx; }
        set
        {
            _muteSfx = value;
            _sfx.mute = value;
            // Voice-overs share the effects mute.
            _voice.mute = value;
            if (Alpha.Player.RealPlayer.SfxEnabled == value)
            {
                Alpha.Player.RealPlayer.SfxEnabled = !value;
                Alpha.Player.RealPlayer.SaveToFile();
            }
        }
    }

    public AudioClip GetClip(string path)
    {
        if (path == null)
            return null;
        AudioClip clip;
        if (!_clips.TryGetValue(path, out clip))
            _clips[path] = clip = Resources.Load<AudioClip>(path);
        return clip;
    }

    public void PlaySfx(string path, bool unique = false)
    {
        PlaySfx(GetClip(path), unique);
    }

    // A unique sound replaces the previous unique one instead of overlapping it.
    public void PlaySfx(AudioClip clip, bool unique = false)
    {
        // While effects are muted, calls are dropped rather than played silently, so nothing
        // resumes on unmute.
        if (clip == null || _muteSfx)
            return;
        if (unique)
        {
            // Assigning the clip to the one effects source replaces the previous unique sound,
            // while PlayOneShot sounds layer over whatever is playing.
            _sfx.clip = clip;
            _sfx.Play();
        }
        else
        {
            _sfx.PlayOneShot(clip);
        }
    }

    public void PlayMusic(string path)
    {
        // Asking for the track already playing starts it again from the beginning.
        _music.Stop();
        _music.clip = GetClip(path);
        _music.Play();
        CurrentMusic = path;
    }

    public void StopMusic()
    {
        _music.Stop();
        CurrentMusic = null;
    }

    public void PlayVoice(string path)
    {
        PlayVoice(GetClip(path));
    }

    public void PlayVoice(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
            return;
        // A new voice line cuts off the current one; the volume is set on each call and stays on
        // the source.
        _voice.Stop();
        _voice.clip = clip;
        _voice.volume = volume;
        _voice.Play();
    }

    public void StopVoice()
    {
        _voice.Stop();
    }

    // Muffles the music behind a modal dialog.
    public void Lowpass(bool enabled)
    {
        _music.volume = enabled ? LOWPASS_VOLUME : 1f;
    }
}
