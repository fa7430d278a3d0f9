using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Centralized audio management.
public class AudioSystem : MonoBehaviour {
    // Stores a particular audio source and which sound file it's playing.
    public class FXSource {
        public AudioSource audioSource;
        public string resourcePath;
        // Set while a delayed sound waits to play, so the source isn't handed out again.
        public bool isWaiting;
    }

    /// <summary>
    /// Created in Awake rather than saved with the scene.
    /// </summary>
    [System.NonSerialized]
    public AudioSource basicAudioSource;

    /// <summary>
    /// The first AudioSystem to wake claims this; any later one returns early from Awake and never
    /// gets a one-shot source.
    /// </summary>
    public static AudioSystem instance;

    /// <summary>
    /// Prepended to every path given to LoadAudioClip and UnloadAudioClip, so callers pass paths
    /// relative to this folder and cache keys include the prefix.
    /// </summary>
    public string resourcePathPrefix = "Audio/SFX/";

    // Access to all audio sources.
    [System.NonSerialized]
    public List<FXSource> allSources = new List<FXSource>();

    // Additional audio sources not otherwise part of this system that need to respond to mute controls.
    [System.NonSerialized]
    public List<AudioSource> extraAudioSources = new List<AudioSource>();

    // Stores stats on audio resources.
    [System.NonSerialized]
    public Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

    public void Awake() {
        if (AudioSystem.instance != null) {
            return;
        }
        AudioSystem.instance = this;

        // Use this audio source for one shot playback.
        basicAudioSource = gameObject.AddComponent<AudioSource>();

        // Mute persists. Load the setting; the isMuted property applies it.
        if (PlayerPrefs.HasKey("AudioSystem.isMuted")) {
            // Stored as 1 or 0. The setter only acts on a change, and _isMuted starts false, so a
            // stored 0 does no work here.
            isMuted = PlayerPrefs.GetInt("AudioSystem.isMuted") == 1; // Backwards compatibility, would use bool here ideally.
        }
    }

    // Adding extra audio sources from other systems, that should respect mute.
    public void AddExtraAudioSource(AudioSource customAudioSource) {
        // Takes the current mute state at once, so it matches before the next toggle.
        customAudioSource.mute = _isMuted;
        extraAudioSources.Add(customAudioSource);
    }

    // Removing extra audio sources from other systems, that should respect mute.
    public void RemoveExtraAudioSource(AudioSource customAudioSource) {
        extraAudioSources.Remove(customAudioSource);
    }

    // Return an inactive audio source, for basic playback or a more involved sound. Creates a new one if needed.
    FXSource GetNextSource() {
        // A source counts as free when it is neither playing nor waiting to play. The pool only
        // grows and is never trimmed, and a reused source keeps its old settings until PlaySound
        // overwrites them.
        var activeAudioSourceCount = allSources.Count;
        for (int i = 0; i < activeAudioSourceCount; i++) {
            var fxSource = allSources[i];
            if (!fxSource.audioSource.isPlaying && !fxSource.isWaiting) {
                return fxSource;
            }
        }

        var newFxSource = new FXSource();
        allSources.Add(newFxSource);

        newFxSource.audioSource = gameObject.AddComponent<AudioSource>();
        return newFxSource;
    }

    // Play a sound with extra options. Pan or pitch changes use a separate AudioSource.
    public AudioSource PlaySound(string resourcePath, float volume = 1.0f, float pan = 0.0f, float pitch = 1.0f, float delay = 0.0f) {
        FXSource fxSource = null;

        // Load the AudioClip.
        AudioClip audioClip = LoadAudioClip(resourcePath);
        if (audioClip == null) {
            // Didn't find the clip - LoadAudioClip will log errors.
            return null;
        }

        System.Action playCallback;
        // PlayOneShot uses the shared source's own pitch and pan, which stay at the defaults, so
        // any other pitch or pan needs a dedicated source.
        if (!Mathf.Approximately(pan, 0.0f) || !Mathf.Approximately(pitch, 1.0f)) {
            // Pitch or pan has been modified, we need to allocate another audio source for this.
            fxSource = GetNextSource();
            fxSource.resourcePath = resourcePath;
            fxSource.audioSource.clip = audioClip;
            fxSource.audioSource.pitch = pitch;
            fxSource.audioSource.panStereo = pan;
            fxSource.audioSource.volume = volume;
            fxSource.audioSource.mute = _isMuted;
            fxSource.isWaiting = delay > 0.0f;

            playCallback = () => {
                fxSource.isWaiting = false;
                fxSource.audioSource.Play();
            };
        } else {
            // Basic playback - just use the shared one-shot audio source.
            playCallback = () => {
                basicAudioSource.PlayOneShot(audioClip, volume);
            };
        }

        // A delay of zero or less plays at once.
        if (delay <= 0.0f) {
            playCallback();
        } else {
            StartCoroutine(DelayCall(playCallback, delay));
        }

        // One-shot sounds return null and can't be stopped on their own; only pan or pitch sounds
        // hand back a source.
        if (fxSource == null) {
            // This sound doesn't have an audio source.
            return null;
        }
        return fxSource.audioSource;
    }

    /// <summary>
    /// Runs on this object, so if it is deactivated or destroyed before the delay ends, the sound
    /// never plays.
    /// </summary>
    IEnumerator DelayCall(System.Action callback, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        callback();
    }

    public AudioClip LoadAudioClip(string resourcePath) {
        resourcePath = resourcePathPrefix + resourcePath;

        AudioClip audioClip;
        // Failed loads are not cached, so a missing clip is looked up and warned about on every
        // call.
        if (audioClips.ContainsKey(resourcePath)) {
            audioClip = audioClips[resourcePath];
        } else {
            audioClip = Resources.Load(resourcePath) as AudioClip;
            if (audioClip == null) {
                Debug.LogWarning("AudioSystem couldn't find sound at: " + resourcePath);
                return null;
            }
            audioClips[resourcePath] = audioClip;
        }

        return audioClip;
    }

    // Explicitly unload a specific clip. 
    public void UnloadAudioClip(string resourcePath) {
        resourcePath = resourcePathPrefix + resourcePath;

        if (audioClips.ContainsKey(resourcePath)) {
            AudioClip audioClip = audioClips[resourcePath];
            Resources.UnloadAsset(audioClip);
            audioClips.Remove(resourcePath);
        }
    }

    public void UnloadAllAudioClips() {
        foreach (var audioClip in audioClips.Values) {
            Resources.UnloadAsset(audioClip);
        }
        audioClips.Clear();
    }

    public void Update() {
        // The M key toggles mute, and the setter saves the new state.
        if (Input.GetKeyDown(KeyCode.M)) {
            isMuted = !isMuted;
        }
    }

    void UpdateMuted() {
        for (int i = 0; i < allSources.Count; i++) {
            var fxSource = allSources[i];
            fxSource.audioSource.mute = _isMuted;
        }
        for (int i = 0; i < extraAudioSources.Count; i++) {
            extraAudioSources[i].mute = _isMuted;
        }
        basicAudioSource.mute = _isMuted;
        // Not flushed with PlayerPrefs.Save here, so it is written when Unity next saves its
        // prefs.
        PlayerPrefs.SetInt("AudioSystem.isMuted", _isMuted ? 1 : 0); // Backwards compatibility, would use bool here ideally.
    }

    // Mute is a property since we want to do additional work to apply the mute
    bool _isMuted;
    public bool isMuted {
        get {
            return _isMuted;
        }
        set {
            // Only a real change reapplies mute to every source and writes the setting.
            if (_isMuted != value) {
                _isMuted = value;
                UpdateMuted();
            }
        }
    }
}
