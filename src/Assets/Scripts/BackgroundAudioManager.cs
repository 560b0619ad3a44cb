/*
 * Plays looping background music through two AudioSources that Start adds at runtime, so Start
 * must run before any of the Play or Fade methods. Switching songs either swaps the clip on the
 * active source in place, or crossfades. In a crossfade the active source fades to silence and
 * stops, while the other source takes the new clip and fades up to maxVolume before becoming the
 * active one. Each source has at most one tracked fade coroutine in faders, and a new fade on a
 * source stops the old one. Fade timing uses real time, so it ignores Time.timeScale.
 */
using UnityEngine;
using System.Collections;

public class BackgroundAudioManager : MonoBehaviour
{
    // Inspector References
    public AudioClip TitleScreenSong;
    public AudioClip MenuScreenSong;
    public AudioClip PuzzleSong;
    public AnimationCurve fadeCurve;
    public float CrossfadeDuration;
    public float maxVolume;

    // Audio Sources

    AudioSource[] audioSources;
    IEnumerator[] faders;
    int activeIndex;
    const int NUM_SOURCES = 2;
    const int VOLUME_CHANGES_PER_SECOND = 15;
    const float DEFAULT_MAX_VOLUME = 1;

    void Awake()
    {
        // Awake runs before Start, so the active source begins at volume 1 whatever the inspector
        // field held; only SetMaxAudio changes it afterwards.
        this.maxVolume = BackgroundAudioManager.DEFAULT_MAX_VOLUME;
    }

    // Start is called before the first frame update
    void Start()
    {
        this.audioSources = new AudioSource[BackgroundAudioManager.NUM_SOURCES];
        this.faders = new IEnumerator[BackgroundAudioManager.NUM_SOURCES];

        for (int i = 0; i < this.audioSources.Length; ++i)
        {
            // Both sources start silent; only the active one is raised to maxVolume below, so the
            // idle source is inaudible until a crossfade targets it.
            this.audioSources[i] = this.gameObject.AddComponent<AudioSource>();
            this.audioSources[i].loop = true;
            this.audioSources[i].playOnAwake = false;
            this.audioSources[i].volume = 0.0f;
        }

        this.activeIndex = 0;
        this.audioSources[this.activeIndex].volume = this.maxVolume;

        // The non-crossfading path puts the menu clip on source 0, which already has full volume,
        // and plays it at once.
        this.PlayMenu(false);
    }

    #region Private Methods

    void PlayAudio(AudioClip newSong, bool isCrossfading = true)
    {
        // Only the active source's clip is compared, so asking for the song already playing
        // neither restarts nor re-fades it.
        if (this.audioSources[this.activeIndex].clip == newSong)
        {
            return;
        }

        if (isCrossfading == true)
        {
            System.Action ChangeNextFaderToNull;
            System.Action ChangeFaderToNull;

            AudioSource currentSource = this.audioSources[this.activeIndex];

            IEnumerator currentFader;

            ChangeFaderToNull = () =>
            {
                currentSource.Stop();
                currentFader = null;
            };

            // The outgoing source fades to 0 over CrossfadeDuration, and its callback stops
            // playback once the fade completes.
            currentFader = this.FadeAudioSource(currentSource, CrossfadeDuration, 0, ChangeFaderToNull);
            this.StartFadeCoroutine(this.activeIndex, currentFader);

            // With two sources this toggles the index: 0 becomes 1, and 1 becomes 0.
            int nextIndex = (this.activeIndex + 1) % this.audioSources.Length;
            AudioSource nextSource = this.audioSources[nextIndex];
            nextSource.clip = newSong;
            nextSource.volume = 0;
            nextSource.Play();

            IEnumerator nextFader;

            ChangeNextFaderToNull = () =>
            {
                nextFader = null;
            };

            nextFader = this.FadeAudioSource(nextSource, CrossfadeDuration, this.maxVolume, ChangeNextFaderToNull);
            this.StartFadeCoroutine(nextIndex, nextFader);

            // activeIndex switches immediately, so Stop, Pause, Mute and similar calls reach the
            // incoming source even while both fades are still running.
            this.activeIndex = nextIndex;
        }
        else
        {
            // This is a hard cut that leaves the volume as it was, so a source that had been faded
            // down keeps that lower volume.
            this.audioSources[this.activeIndex].Stop();
            this.audioSources[this.activeIndex].clip = newSong;
            this.audioSources[this.activeIndex].Play();
        }
    }

    /// <summary>
    /// Stopping the earlier fade on the same index keeps two coroutines from writing one source's
    /// volume in alternate frames.
    /// </summary>
    void StartFadeCoroutine(int faderIndex, IEnumerator newFade)
    {
        if (this.faders[faderIndex] != null)
        {
            this.StopCoroutine(this.faders[faderIndex]);
        }

        this.faders[faderIndex] = newFade;
        this.StartCoroutine(this.faders[faderIndex]);
    }

    /// <summary>
    /// Each frame, percent is elapsed real time divided by duration, clamped to 0–1, and the
    /// fadeCurve value at percent is the lerp factor. For example, with duration 2 and 0.5 s
    /// elapsed, percent is 0.25. LerpUnclamped lets curve values outside 0–1 overshoot the
    /// endpoints.
    /// </summary>
    IEnumerator FadeAudioSource(AudioSource player, float duration, float targetVolume, System.Action finishedCallback = null)
    {
        float time = 0f;
        float percent = 0f;
        float lastTime = Time.realtimeSinceStartup;
        float startVolume = player.volume;

        // A start or target equal to maxVolume at launch follows maxVolume every frame, so a
        // SetMaxAudio call during a fade re-aims it. The test uses exact float equality.
        bool isStartMaxVol = startVolume == this.maxVolume;
        bool isTargetMaxVol = targetVolume == this.maxVolume;

        do
        {
            time += Time.realtimeSinceStartup - lastTime;
            percent = Mathf.Clamp01(time / duration);
            lastTime = Time.realtimeSinceStartup;

            if (isStartMaxVol == true)
            {
                startVolume = this.maxVolume;
            }
            if (isTargetMaxVol == true)
            {
                targetVolume = this.maxVolume;
            }

            Vector2 tempVolume = Vector2.LerpUnclamped(new Vector2(startVolume, 0), new Vector2(targetVolume, 0), this.fadeCurve.Evaluate(percent));
            player.volume = tempVolume.x;

            yield return null;
        } while (percent < 1f);

        // Snaps to the exact target, since the curve's value at 1 need not be 1.
        player.volume = targetVolume;

        if (finishedCallback != null)
        {
            finishedCallback();
        }
    }

    #endregion

    #region Public Methods

    public void PlayTitle(bool isCrossfading = true)
    {
        this.PlayAudio(TitleScreenSong, isCrossfading);
    }

    public void PlayMenu(bool isCrossfading = true)
    {
        this.PlayAudio(MenuScreenSong, isCrossfading);
    }

    public void PlayPuzzle(bool isCrossfading = true)
    {
        this.PlayAudio(PuzzleSong, isCrossfading);
    }

    /// <summary>
    /// Re-fades the active source to newVolume over CrossfadeDuration without changing or stopping
    /// its clip, replacing any fade already running on that source.
    /// </summary>
    public void FadeCurrentAudio(float newVolume)
    {
        IEnumerator currentFader = this.faders[activeIndex];

        System.Action NullOutFader = () =>
        {
            currentFader = null;
        };

        currentFader = this.FadeAudioSource(this.audioSources[activeIndex], CrossfadeDuration, newVolume, NullOutFader);
        this.StartFadeCoroutine(this.activeIndex, currentFader);
    }

    public void StopCurrentAudio()
    {
        this.audioSources[this.activeIndex].Stop();
    }

    public void PlayCurrentAudio()
    {
        this.audioSources[this.activeIndex].Play();
    }

    public void PauseCurrentAudio()
    {
        this.audioSources[this.activeIndex].Pause();
    }

    public void UnpauseCurrentAudio()
    {
        this.audioSources[this.activeIndex].UnPause();
    }

    public void MuteCurrentAudio()
    {
        this.audioSources[this.activeIndex].mute = true;
    }

    public void UnmuteCurrentAudio()
    {
        this.audioSources[this.activeIndex].mute = false;
    }

    /// <summary>
    /// Applies the new value to both sources at once, without fading.
    /// </summary>
    public void SetMaxAudio(float newVol)
    {
        this.maxVolume = newVol;

        for (int i = 0; i < this.audioSources.Length; ++i)
        {
            this.audioSources[i].volume = this.maxVolume;
        }
    }

    #endregion
}
