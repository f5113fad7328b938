/*
 * Plays clips on pooled AudioSource objects, with one pool per AudioSetting, and tracks every live
 * sound under an int key so callers can query, fade or stop it. A play spawns a poolable,
 * configures it with the setting's ApplyFast and records it in aliveAudios. Unless the setting
 * loops, it also starts a coroutine that returns the poolable to the pool after the clip ends.
 * Fades run as one coroutine per source and kill the keyed sound when they reach zero. Pools come
 * from the inspector list in Awake or are built on first use by GetPool.
 */
namespace Zenrovan.Audio {
  using Zenrovan.Generation;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  /// <summary>
  /// Manager for all audio in the game
  /// </summary>
  [AutoCreatedSingleton]
  public class AudioManager : Singleton<AudioManager> {

    #region Constants
    /// <summary>
    /// Extra seconds added to a clip's length before its source is killed; e.g. a 1.5 s clip is
    /// killed after 1.7 s.
    /// </summary>
    private const float AUDIO_KILL_OFFSET = 0.2f;
    private const float FADE_DELAY = 0.02f;
    #endregion

    #region Private Variables
    [SerializeField]
    [Tooltip("All of the audio pools to use")]
    private AudioPool[] audioPools = new AudioPool[0];

    private Dictionary<AudioSetting, Pool> pools = new Dictionary<AudioSetting, Pool>();
    /// <summary>
    /// Live sounds by key; a second play under the same key takes the entry over: a replaced
    /// looping sound is killed, a replaced one-shot ends on its own timer.
    /// </summary>
    private Dictionary<int, Poolable> aliveAudios = new Dictionary<int, Poolable>();
    /// <summary>
    /// Pending end-of-clip kill coroutines of the sounds in aliveAudios by key, so that KillAudio
    /// can stop them.
    /// </summary>
    private Dictionary<int, Coroutine> scheduledKills = new Dictionary<int, Coroutine>();
    /// <summary>
    /// The running fade for each source, so a new fade can stop the one already running.
    /// </summary>
    private Dictionary<AudioSource, Coroutine> scheduledFades = new Dictionary<AudioSource, Coroutine>();
    #endregion

    #region Unity Methods
    protected override void Awake() {
      base.Awake();

      // Dictionary.Add below throws on a repeated key, so each AudioSetting may appear only once
      // in audioPools.
      pools.Clear();

      for (int i = 0; i < audioPools.Length; i++) {
        Pool pool = PoolManager.GetPool(audioPools[i].audioPoolable);
        pool.WarmUpPool<AudioSource>();
        pools.Add(audioPools[i].key, pool);
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Play a piece of audio at a position in the world
    /// </summary>
    /// <param name="clip">the clip to play</param>
    /// <param name="position">the position to play the audio at</param>
    /// <param name="setting">the setting to use for the audio source</param>
    /// <returns>the audio source that is playing</returns>
    public AudioSource PlayWorldAudio(AudioClip clip, Vector3 position, AudioSetting setting, int key = 0) {
      Poolable poolable = GetPool(setting).Spawn(position, Quaternion.identity, true);
      return PlayAudio(clip, setting, poolable, key);
    }

    /// <summary>
    /// Play a piece of audio based off of unity transforms
    /// </summary>
    /// <param name="clip">the audio we want to playß</param>
    /// <param name="transform">the transform we want to use for spawning</param>
    /// <param name="setting">the setting to apply to the audio</param>
    /// <returns>the audioPlayer created</returns>
    public AudioSource PlayLocalAudio(AudioClip clip, Transform transform, AudioSetting setting, int key = 0) {
      // Spawned at the transform's position and then parented to it, so the sound follows the
      // transform until it is killed.
      Poolable poolable = GetPool(setting).Spawn(transform.position, Quaternion.identity, true);
      if (poolable) {
        poolable.transform.SetParent(transform);
      }

      return PlayAudio(clip, setting, poolable, key);
    }

    /// <summary>
    /// Checks if a certain key is currently playing
    /// </summary>
    /// <param name="key">the key to look for</param>
    /// <returns>true if the key exists within the alive audios</returns>
    public bool IsPlaying(int key) {
      return aliveAudios.ContainsKey(key);
    }

    /// <summary>
    /// Gets a cached alive audio based off of its key
    /// </summary>
    /// <param name="key">the key of the audio we want to get</param>
    /// <returns>the poolable that contains the audio</returns>
    public Poolable GetAudio(int key) {
      if (aliveAudios.ContainsKey(key)) {
        return aliveAudios[key];
      }

      return null;
    }

    /// <summary>
    /// Gets the audio source of a playing audio based off of the playing key
    /// </summary>
    /// <param name="key">the keyuto search for</param>
    /// <returns>the audio source of the playing audio</returns>
    public AudioSource GetAudioSource(int key) {
      if (aliveAudios.ContainsKey(key)) {
        return aliveAudios[key].GetCachedComponent<AudioSource>();
      }

      return null;
    }

    /// <summary>
    /// Kills an audio if it exists within the currently living pool
    /// </summary>
    /// <param name="key">The audio id to look for and kill</param>
    public void KillAudio(int key) {
      Poolable poolable = GetAudio(key);
      if (poolable) {
        // The pending kill is stopped too; otherwise it would later call Kill on a poolable that
        // was already returned.
        poolable.Kill();
        aliveAudios.Remove(key);

        if (scheduledKills.ContainsKey(key)) {
          StopCoroutine(scheduledKills[key]);
        }
      } else {
        Debug.Log("Trying to kill audio with key " + key + " but it is not playing");
      }
    }

    /// <summary>
    /// Fades a given key to a new volume
    /// </summary>
    /// <param name="audio">the audio source to fade</param>
    /// <param name="key">the audio key to look for</param>
    /// <param name="toVolume">the volume to fade to</param>
    /// <param name="fadeTime">how much time to fade in seconds</param>
    public void FadeAudio(AudioSource audio, int key, float toVolume, float fadeTime) {
      if (scheduledFades.ContainsKey(audio) && scheduledFades[audio] != null) {
        StopCoroutine(scheduledFades[audio]);
      }

      scheduledFades[audio] = StartCoroutine(AnimateFadeAudio(audio, key, toVolume, fadeTime));
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Function for playing audio via a poolable
    /// </summary>
    /// <param name="clip">the clip to play</param>
    /// <param name="poolable">the poolable to play the clip through</param>
    /// <returns>the audio source used to play</returns>
    private AudioSource PlayAudio(AudioClip clip, AudioSetting setting, Poolable poolable, int key = 0) {
      if (poolable) {
        // Key 0 means none was given, so the clip's instance ID is used instead and repeated plays
        // of the same clip share one entry.
        if (key == 0) {
          key = clip.GetInstanceID();
        }

        AudioSource source = poolable.GetCachedComponent<AudioSource>();
        // A fade left running from the pooled source's previous sound must not act on this one.
        if (scheduledFades.ContainsKey(source) && scheduledFades[source] != null) {
          StopCoroutine(scheduledFades[source]);
        }
        scheduledFades.Remove(source);
        Poolable replaced = GetAudio(key);
        if (replaced && replaced.GetCachedComponent<AudioSource>().loop) {
          KillAudio(key);
        }
        scheduledKills.Remove(key);
        aliveAudios[key] = poolable;
        // ApplyFast sets only clip, start time and volume, then the setting's effects vary this
        // play. Looping, distances and mixer group must already be on the pooled source, either
        // from the inspector prefab or from Apply in GetPool.
        setting.ApplyFast(source, clip);
        setting.ApplyEffects(source);
        source.Play();

        // Looping sources get no timer and keep playing until KillAudio or a fade to zero.
        if (!setting.looping) {
          scheduledKills[key] = StartCoroutine(KillAudioObject(poolable, clip.length, key));
        }

        return source;
      } else {
        Debug.LogWarning("Could not spawn audio and therefore can't play :(");
        return null;
      }
    }

    /// <summary>
    /// Called when a piece of audio needs to be killed based off of its delay
    /// Invoked as a coroutine
    /// </summary>
    /// <param name="poolable">the audio info that plays the audio</param>
    /// <param name="delay">how long to wait before killing</param>
    /// <param name="key">the key to check against and remove if it is found</param>
    /// <returns>WaitForSecondsRealtime object that controls coroutine</returns>
    private IEnumerator KillAudioObject(Poolable poolable, float delay, int key) {
      yield return Yielder.Get(delay + AUDIO_KILL_OFFSET);
      poolable.Kill();

      // The key is removed only while it still holds this poolable: KillAudio may already have
      // removed it, or a later play under the same key may have taken it over.
      if (GetAudio(key) == poolable) {
        aliveAudios.Remove(key);
        scheduledKills.Remove(key);
      }
    }

    /// <summary>
    /// Animates an audio source from its current volume to a new volume
    /// </summary>
    /// <param name="audio">the audio to animate</param>
    /// <param name="key">the key to check and remove on completion</param>
    /// <param name="toVolume">the volume to animate to</param>
    /// <param name="fadeTime">the time in seconds for the fade to take</param>
    /// <returns>Coroutine status object</returns>
    private IEnumerator AnimateFadeAudio(AudioSource audio, int key, float toVolume, float fadeTime) {
      if (audio) {
        // E.g. FADE_DELAY 0.02 and fadeTime 2 give a step of 0.01, so a fade from 1 to 0 takes
        // about 100 steps.
        float fadeIncrement = FADE_DELAY / fadeTime;
        if (audio.volume > toVolume) {
          // Each loop rechecks audio because the source can be destroyed between steps; the last
          // step may overshoot toVolume.
          while (audio && audio.volume > toVolume) {
            audio.volume -= fadeIncrement;
            yield return Yielder.Get(FADE_DELAY);
          }
        } else {
          while (audio && audio.volume < toVolume) {
            audio.volume += fadeIncrement;
            yield return Yielder.Get(FADE_DELAY);
          }
        }

        if (audio) {
          // Snaps to the exact target, removing any overshoot from the last step.
          audio.volume = toVolume;
        }

        // Fading to silence ends the sound: the keyed poolable is killed and removed from
        // aliveAudios, unless a later play under the key has taken it over.
        if (toVolume == 0 && GetAudioSource(key) == audio) {
          KillAudio(key);
        }
      }

      // Runs even when audio was null or destroyed, which clears the entry whenever the fade
      // finishes on its own.
      scheduledFades.Remove(audio);
    }

    /// <summary>
    /// Gets a pool of the given prefab key to aid in spawning and warming up pools
    /// </summary>
    /// <param name="key">The prefab key to look for</param>
    /// <returns>the pool if it exists</returns>
    private Pool GetPool(AudioSetting key) {
      if (pools.ContainsKey(key)) {
        return pools[key];
      }

      // Built on first use: a Pool component on this object plus an inactive prefab with an
      // AudioSource and a Poolable, parented here.
      Pool pool = base.gameObject.AddComponent<Pool>();
      GameObject gameObject = new GameObject("Audio Source " + key.name, typeof(AudioSource), typeof(Poolable));
      pool.poolablePrefab = gameObject.GetComponent<Poolable>();
      pool.poolablePrefab.gameObject.SetActive(false);
      pool.poolablePrefab.transform.SetParent(transform);
      // The full Apply runs once on the prefab, without a clip; this is where this pool's loop,
      // distance, mixer and blend values are set. Effects run on each play instead.
      key.Apply(pool.poolablePrefab.GetCachedComponent<AudioSource>(), null);
      pools.Add(key, pool);
      return pool;
    }
    #endregion

    /// <summary>
    /// Audio pool containing the key and pool.
    /// This is used to better view warmup pools within the editor
    /// </summary>
    [Serializable]
    public class AudioPool {
      /// <summary>
      /// Inspector pairing of a setting with the prefab that its pool is built from in Awake.
      /// </summary>
      public AudioSetting key;
      public Poolable audioPoolable;
    }
  }
}
