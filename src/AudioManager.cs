/*
 * Plays music on one looping source, voices on a second source and effects on a pool of sources
 * that grows when every source is busy. Each music change bumps a request counter, and the change
 * and fade coroutines stop touching the music source once a newer request exists, so only the
 * latest change finishes. Clips are loaded by AssetBundleManager into the target source, read back
 * from it after the load callback and cached by name, so later plays skip the load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;

/// <summary>
/// Plays the background music, UI sound effects and voices. Clips come through
/// AssetBundleManager (BGM/, Sound/, Voice/) and are kept by name once loaded.
/// </summary>
public class AudioManager : MonoBehaviourSingleton<AudioManager>
{
    /// <summary>
    /// Length in seconds of each fade out and fade in.
    /// </summary>
    const float FADE_TIME = 0.5f;

    AudioSource m_BGMSource;
    AudioSource m_VoiceSource;
    List<AudioSource> m_EffectSources = new List<AudioSource>();
    /// <summary>
    /// Sources handed out but still waiting for their clip or delay; they are not playing yet, so
    /// without this set GetEffectSource could hand them out again.
    /// </summary>
    HashSet<AudioSource> m_ReservedSources = new HashSet<AudioSource>();
    Dictionary<string, AudioClip> m_BGMClips = new Dictionary<string, AudioClip>();
    Dictionary<string, AudioClip> m_EffectClips = new Dictionary<string, AudioClip>();

    bool m_BGMEnabled = true;
    bool m_EffectEnabled = true;
    string m_CurrentBGM;
    string m_LastBGM;
    /// <summary>
    /// Raised by each PlayBGMSmooth; a coroutine holding an older number gives up.
    /// </summary>
    int m_BGMRequest;

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
        m_BGMSource = gameObject.AddComponent<AudioSource>();
        m_BGMSource.loop = true;
        m_VoiceSource = gameObject.AddComponent<AudioSource>();
    }

    public void EnableBGM(bool on)
    {
        m_BGMEnabled = on;
        // Muting rather than stopping keeps the music running silently, so turning it back on
        // resumes it.
        m_BGMSource.mute = !on;
    }

    public void EnableEffect(bool on)
    {
        m_EffectEnabled = on;
        // The effect switch also covers the voice source.
        m_VoiceSource.mute = !on;
        foreach (AudioSource source in m_EffectSources)
            source.mute = !on;
    }

    /// <summary>
    /// Changes the music to bgmName, fading the old one out and the new one in.
    /// is_save_last_bgm keeps the music that was playing as the last one.
    /// </summary>
    public void PlayBGMSmooth(string bgmName, bool is_save_last_bgm = false, bool fadeOut = true, bool fadeIn = true)
    {
        // The same name is ignored only while it is playing; a stopped source restarts it.
        if (bgmName == m_CurrentBGM && m_BGMSource.isPlaying)
            return;
        if (is_save_last_bgm)
            m_LastBGM = m_CurrentBGM;
        m_CurrentBGM = bgmName;
        int request = ++m_BGMRequest;
        StartCoroutine(ChangeBGM(bgmName, request, fadeOut, fadeIn));
    }

    IEnumerator ChangeBGM(string bgmName, int request, bool fadeOut, bool fadeIn)
    {
        // Fades from the current volume; if a newer request cuts the fade short, the check below
        // ends this coroutine and leaves the source to the newer one.
        if (fadeOut && m_BGMSource.isPlaying)
            yield return Fade(m_BGMSource, m_BGMSource.volume, 0f, request);
        if (request != m_BGMRequest)
            yield break;
        m_BGMSource.Stop();

        AudioClip clip;
        // A cached null clip is loaded again.
        if (!m_BGMClips.TryGetValue(bgmName, out clip) || clip == null)
        {
            bool loaded = false;
            // Waits a frame at a time until the callback sets loaded; the clip is then read from
            // m_BGMSource.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(bgmName, m_BGMSource, false, () => { loaded = true; });
            while (!loaded)
                yield return null;
            clip = m_BGMSource.clip;
            m_BGMClips[bgmName] = clip;
        }
        // A request made during the load wins here, though the loaded clip stays cached.
        if (request != m_BGMRequest)
            yield break;

        m_BGMSource.clip = clip;
        m_BGMSource.loop = true;
        m_BGMSource.mute = !m_BGMEnabled;
        m_BGMSource.volume = fadeIn ? 0f : 1f;
        m_BGMSource.Play();
        // Volume starts at 0 and rises to 1 over FADE_TIME; without fadeIn it plays at 1 at once.
        if (fadeIn)
            yield return Fade(m_BGMSource, 0f, 1f, request);
    }

    IEnumerator Fade(AudioSource source, float from, float to, int request)
    {
        float time = 0f;
        while (time < FADE_TIME && request == m_BGMRequest)
        {
            // Unscaled time keeps fades running while Time.timeScale is 0; at 60 frames per second
            // a fade takes about 30 steps.
            time += Time.unscaledDeltaTime;
            source.volume = Mathf.Lerp(from, to, time / FADE_TIME);
            yield return null;
        }
        // An interrupted fade does not snap to its target, since the newer request now owns the
        // volume.
        if (request == m_BGMRequest)
            source.volume = to;
    }

    /// <summary>
    /// Plays a sound effect (Sound/clipName) after delay seconds.
    /// </summary>
    public void PlayEffect(string clipName, bool loop = false, float delay = 0f)
    {
        // With effects off nothing is queued, and turning them on later does not replay it.
        if (!m_EffectEnabled || string.IsNullOrEmpty(clipName))
            return;
        AudioSource source = GetEffectSource();
        m_ReservedSources.Add(source);
        StartCoroutine(PlayEffectRoutine(source, clipName, loop, delay));
    }

    IEnumerator PlayEffectRoutine(AudioSource source, string clipName, bool loop, float delay)
    {
        AudioClip clip;
        if (!m_EffectClips.TryGetValue(clipName, out clip) || clip == null)
        {
            bool loaded = false;
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound(clipName, source, false, () => { loaded = true; });
            while (!loaded)
                yield return null;
            clip = source.clip;
            m_EffectClips[clipName] = clip;
        }
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        // Released just before Play, after which isPlaying keeps the source out of
        // GetEffectSource.
        m_ReservedSources.Remove(source);
        source.clip = clip;
        source.loop = loop;
        // The switch is read at play time, so a change during the delay still applies.
        source.mute = !m_EffectEnabled;
        source.Play();
    }

    AudioSource GetEffectSource()
    {
        foreach (AudioSource source in m_EffectSources)
        {
            if (!source.isPlaying && !m_ReservedSources.Contains(source))
                return source;
        }
        // The pool only grows; sources added here are never removed.
        AudioSource added = gameObject.AddComponent<AudioSource>();
        added.mute = !m_EffectEnabled;
        m_EffectSources.Add(added);
        return added;
    }

    /// <summary>
    /// Plays a character voice (Voice/voiceName), stopping the voice before it.
    /// </summary>
    public void PlayVoice(string voiceName)
    {
        if (string.IsNullOrEmpty(voiceName))
            return;
        // The old voice stops before the load, so it is cut even while the new one loads.
        m_VoiceSource.Stop();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadVoice(voiceName, m_VoiceSource, false, () =>
        {
            m_VoiceSource.mute = !m_EffectEnabled;
            m_VoiceSource.Play();
        });
    }
}
