/*
 * Plays a video into a RawImage through the API-only render mode, optionally with audio. It shuts
 * itself down when the video ends, reports an error, or is not ready within five seconds. Start
 * configures the player, subscribes to its events, and waits first for preparation and then for a
 * texture. Every exit path goes through SkipVideo, which defers the teardown by one frame.
 * PlayTrailer either shows the trailer and schedules the exit event or fires that event at once,
 * depending on a saved value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using Zenrovan.Audio;
using Zenrovan.Events;

public class VideoPlayerController : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public RawImage rawImage;
    public AudioClip audioClip;
    public AudioPlayer audioPlayer;
    public GlobalEvent exitLevelEvent;
    private bool applicationQuiting;
    private float timeoutDuration = 5f;

    private IEnumerator Start()
    {
        Camera c = Camera.main;

        //Video player settings
        videoPlayer.renderMode = VideoRenderMode.APIOnly;
        videoPlayer.targetCamera = c;
        videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
        // Even with looping on, loopPointReached fires at the end of a pass, and its handler
        // skips. The video therefore plays through only once.
        videoPlayer.isLooping = true;
        videoPlayer.skipOnDrop = true;

        //Subscribe to events
        videoPlayer.loopPointReached += VideoPlayer_loopPointReached;
        videoPlayer.errorReceived += VideoPlayer_errorReceived;

        //Prepare and wait for load to skip
        videoPlayer.Prepare();
        // Both waits measure from this one start time, so preparation and the first texture share
        // a single five-second budget.
        float startTime = Time.time;
        #region first load timeout
        while (!videoPlayer.isPrepared)
        {
            if(Time.time - startTime > timeoutDuration)
            {
                SkipVideo();
                yield break;
            }
            yield return null;
        }
        #endregion

        //Play video and show raw image
        videoPlayer.Play();
        #region second load timeout
        while (videoPlayer.texture == null)
        {
            if (Time.time - startTime > timeoutDuration)
            {
                SkipVideo();
                yield break;
            }
            yield return null;
        }
        #endregion
        yield return null;
        // The image is only made opaque white once a texture exists to show.
        rawImage.color = Color.white;
        rawImage.texture = videoPlayer.texture;

        //Play audio
        if (audioClip != null)
        {
            audioPlayer.PlayWorldAudio(audioClip);
        }
    }

    private void VideoPlayer_errorReceived(VideoPlayer source, string message)
    {
        Debug.LogError(message);
        SkipVideo();
    }

    private void VideoPlayer_loopPointReached(VideoPlayer source)
    {
        SkipVideo();
    }

    public void SkipVideo()
    {
        StartCoroutine(DelayDestroy());
    }

    private void OnDestroy()
    {
        // During application quit the fade is skipped. It runs only when the object is destroyed
        // in normal play.
        if (!applicationQuiting)
        {
            if (audioClip != null)
            {
                audioPlayer.FadeOutAudio(audioClip);
            }
        }
    }

    private void OnApplicationQuit()
    {
        applicationQuiting = true;
    }

    private IEnumerator DelayDestroy()
    {
        // Waiting one frame makes the teardown run after the calling event handler has returned.
        yield return null;

        // Deactivating hides the video right away. The handlers are removed before Stop, so
        // stopping cannot call back into SkipVideo.
        gameObject.SetActive(false);
        videoPlayer.loopPointReached -= VideoPlayer_loopPointReached;
        videoPlayer.errorReceived -= VideoPlayer_errorReceived;
        if (audioClip != null)
        {
            audioPlayer.FadeOutAudio(audioClip);
        }
        videoPlayer.Stop();
    }

    public void StopAmbience()
    {
        GameObject obj = GameObject.Find("Music Loop");
        if (obj != null)
        {
            obj.SetActive(false);
        }
    }

    public void PlayTrailer()
    {
        // A missing key reads as 24, so the trailer plays by default. Only stored values above 24
        // skip straight to the exit event.
        int lockStatus = GameSaveManager.Instance.GetInt("PurchasedLevel", 24);
        if (lockStatus <= 24)
        {
            gameObject.SetActive(true);
            StopAmbience();
            // The exit event is scheduled 30 seconds out, whether or not the video has ended by
            // then.
            exitLevelEvent.InvokeGlobalAfter(30.0f);
        }
        else
        {
            exitLevelEvent.InvokeGlobal();
        }
    }
}
