/*
 * Exercises the trailer controller, camera shake, chapter-opening zoom, camera manager, two small
 * camera helpers and the screenshot component. Each test builds objects inside StandIn.Build or
 * loads a scene, advances with StandIn.Step and asserts on the resulting state. Near compares
 * rotations by angle, Trailer wires an inactive trailer object with video, image, music and exit
 * event, and ExtendedCamera gives a camera a viewport rect and a CameraExtension. Each test sets
 * the global state it needs itself, such as saved purchases, unlocked levels, mouse position or
 * screen size, and the capture test puts the screen size back and removes its folders in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Zenrovan;
using Zenrovan.Audio;
using Zenrovan.Events;

namespace Game.Tests
{
    /// <summary>The upsell trailer, the cameras' shake, zoom, manager and helpers, and the developer capture (05.24, 05.28-05.32).</summary>
    public class CameraTests : EngineTest
    {
        /// <summary>
        /// Passes when the angle between the two rotations is at most the tolerance in degrees,
        /// 0.01 by default, which absorbs float error after a rotation returns to its start; the
        /// failure message shows the angle against the bound.
        /// </summary>
        private static void Near(Quaternion expected, Quaternion actual, float degrees = 0.01f)
        {
            Assert.True(Quaternion.Angle(expected, actual) <= degrees, Quaternion.Angle(expected, actual) + " > " + degrees);
        }

        /// <summary>The trailer's object, off until PlayTrailer, its music played through an AudioPlayer beside it.</summary>
        private static VideoPlayerController Trailer(VideoClip clip)
        {
            // Assigned inside the Build callback, so it holds the controller only after Build has
            // run that callback.
            VideoPlayerController trailer = null;
            StandIn.Build(() =>
            {
                var video = new GameObject("Trailer");
                // Starts inactive and with a clear image, so the first test can see PlayTrailer
                // activate it and the image turn white.
                video.SetActive(false);
                trailer = video.AddComponent<VideoPlayerController>();
                trailer.videoPlayer = video.AddComponent<VideoPlayer>();
                trailer.videoPlayer.clip = clip;
                trailer.rawImage = video.AddComponent<RawImage>();
                trailer.rawImage.color = Color.clear;
                // 60000 samples on one channel at 1000 Hz make a 60-second clip, longer than the
                // first test waits, so the music stopping within that window is not the clip
                // running out.
                trailer.audioClip = AudioClip.Create("TrailerMusic", 60000, 1, 1000, false);
                // The AudioPlayer sits on its own object, apart from the trailer object, which the
                // first test sees deactivated while the music is still playing.
                trailer.audioPlayer = new GameObject("TrailerAudio").AddComponent<AudioPlayer>().Set("setting", Wiring.Asset<AudioSetting>("Music"));
                trailer.exitLevelEvent = Wiring.Asset<GlobalEvent>("ExitLevel");
            });
            return trailer;
        }

        private static Camera ExtendedCamera(string name, Rect rect)
        {
            // Viewport rects are normalized, so the manager test splits the screen into halves
            // with widths of 0.5 whatever the pixel size.
            Camera camera = new GameObject(name).AddComponent<Camera>();
            camera.rect = rect;
            camera.gameObject.AddComponent<CameraExtension>();
            return camera;
        }

        [Fact]
        public void FreeTierTrailerPlaysThenHidesFadesItsMusicAndLeavesAfter30Seconds()
        {
            VideoPlayerController trailer = Trailer(new VideoClip { length = 10d });
            // An object named Music Loop, which the check after PlayTrailer expects to be switched
            // off.
            var ambience = new GameObject("Music Loop");
            int exits = 0;
            Wiring.Listen(trailer.exitLevelEvent, () => exits++);
            // AudioManager is queried by the clip's instance ID.
            int music = trailer.audioClip.GetInstanceID();

            trailer.PlayTrailer();
            Assert.Equal((true, false), (trailer.gameObject.activeSelf, ambience.activeSelf));
            // Three steps are enough for the image to take the video player's texture and turn
            // from clear to white.
            StandIn.Step(3);
            Assert.NotNull(trailer.rawImage.texture);
            Assert.Same(trailer.videoPlayer.texture, trailer.rawImage.texture);
            Assert.Equal(Color.white, trailer.rawImage.color);
            Assert.True(AudioManager.Instance.IsPlaying(music));

            // By step 603, past the 10-second clip, the trailer object is off and the video
            // stopped, while the music is checked separately below.
            StandIn.Step(600);
            Assert.Equal((false, false), (trailer.gameObject.activeSelf, trailer.videoPlayer.isPlaying));
            // The music is gone within 250 more steps, by step 853.
            StandIn.Step(250);
            Assert.False(AudioManager.Instance.IsPlaying(music));
            // Step totals of 1793 with no exit and 1803 with exactly one pin the exit into that
            // 10-step window.
            StandIn.Step(940);
            Assert.Equal(0, exits);
            StandIn.Step(10);
            Assert.Equal(1, exits);
        }

        [Fact]
        public void TrailerWithABrokenVideoLogsAndClosesAndThePaidGameLeavesAtOnce()
        {
            // Taken before the broken trailer plays, so the later Contains check sees its error
            // line.
            List<string> logs = Wiring.Logs();
            // A null clip gives the player nothing to play; the exact error text and the trailer
            // closing itself are checked three steps later.
            VideoPlayerController broken = Trailer(null);
            broken.PlayTrailer();
            StandIn.Step(3);
            Assert.Contains("Error: VideoPlayer cannot play: no clip or url is set.", logs);
            Assert.False(broken.gameObject.activeSelf);

            // With PurchasedLevel saved as 80 the trailer is skipped: the exit event has fired by
            // the time PlayTrailer returns, before any step, and the object is not shown.
            Singleton<GameSaveManager>.Instance.SetInt("PurchasedLevel", 80);
            VideoPlayerController paid = Trailer(new VideoClip { length = 10d });
            int exits = 0;
            Wiring.Listen(paid.exitLevelEvent, () => exits++);
            paid.PlayTrailer();
            Assert.Equal((1, false), (exits, paid.gameObject.activeSelf));
        }

        [Fact]
        public void ShakeJittersTheRotationLessAndLessThenSettlesOnTheCurrentFlip()
        {
            CameraShake shake = null;
            StandIn.Build(() => shake = new GameObject("Main Camera").AddComponent<CameraShake>());
            // One step after setting the angles, the rotation is recorded as the base that every
            // later frame is measured against.
            shake.transform.eulerAngles = new Vector3(10f, 20f, 30f);
            StandIn.Step();
            Quaternion still = shake.transform.rotation;

            shake.Shake(1f);
            float early = 0f;
            for (int frame = 1; frame <= 60; frame++)
            {
                StandIn.Step();
                float off = Quaternion.Angle(still, shake.transform.rotation);
                // The bound shrinks linearly from 7.5 degrees to zero across the 60 frames after
                // Shake(1f), plus 0.01 tolerance: frame 30 allows 3.76 degrees and frame 60 allows
                // 0.01.
                Assert.True(off <= 7.5f * (1f - frame / 60f) + 0.01f, "frame " + frame + ": " + off);
                // The largest offset in the first 20 frames must pass 0.5 degrees, so a shake that
                // never moved the camera fails rather than trivially meeting the bound.
                if (frame <= 20) early = Mathf.Max(early, off);
            }
            Assert.True(early > 0.5f, "no jitter: " + early);
            Near(still, shake.transform.rotation);

            // Flipping the camera 180 degrees about z before a second Shake(0.5f) checks that it
            // settles on the rotation current when it started, not on the first base.
            shake.transform.Rotate(0f, 0f, 180f);
            Quaternion flipped = shake.transform.rotation;
            shake.Shake(0.5f);
            StandIn.Step(40);
            Near(flipped, shake.transform.rotation);
        }

        [Fact]
        public void ChapterOpeningLevelStartsZoomedOnThePlayerAndEasesBack()
        {
            string tag = "Player Good";
            // The handler runs on every scene load for the rest of the test and reads tag through
            // the closure, so changing tag later changes which tag the next loaded character gets.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                GameObject character = GameObject.Find("Character");
                character.tag = tag;
                character.transform.position = new Vector3(2f, 1f, 0f);
            };
            Load("C2Level1");
            Camera camera = Camera.main;
            // The chapter's first level opens at field of view 5, centred on the character at (2,
            // 1), with the camera kept at z -10.
            Assert.Equal((5f, new Vector3(2f, 1f, -10f)), (camera.fieldOfView, camera.transform.position));
            // Holds at 5 through step 118, is between 20 and 45 by step 148, and is back at 60
            // over the origin by step 188.
            StandIn.Step(118);
            Assert.Equal(5f, camera.fieldOfView);
            StandIn.Step(30);
            Assert.InRange(camera.fieldOfView, 20f, 45f);
            StandIn.Step(40);
            Assert.Equal((60f, new Vector3(0f, 0f, -10f)), (camera.fieldOfView, camera.transform.position));

            tag = "Player Evil";
            // The evil-tagged character in another chapter opener gets the same opening zoom.
            Load("C3Level1");
            Assert.Equal((5f, new Vector3(2f, 1f, -10f)), (Camera.main.fieldOfView, Camera.main.transform.position));

            // A level that is not a chapter's first is already at full view by step 119, well
            // before the 188 steps the zoom takes.
            Load("C2Level2");
            StandIn.Step(119);
            Assert.Equal((60f, new Vector3(0f, 0f, -10f)), (Camera.main.fieldOfView, Camera.main.transform.position));
        }

        [Fact]
        public void CurrentCameraIsTheRegisteredOneUnderThePointer()
        {
            Camera main = null, left = null, right = null, spare = null;
            StandIn.Build(() => main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>());
            // With no CameraManager built yet, Current gives the MainCamera-tagged camera.
            Assert.Same(main, CameraManager.Current);

            StandIn.Build(() =>
            {
                // The manager is set to two screen cameras; of the three extended cameras built,
                // the third is switched off after one step.
                new GameObject("CameraManager").AddComponent<CameraManager>().Set("screenCameraCount", 2);
                left = ExtendedCamera("Left", new Rect(0f, 0f, 0.5f, 1f));
                right = ExtendedCamera("Right", new Rect(0.5f, 0f, 0.5f, 1f));
                spare = ExtendedCamera("Spare", new Rect(0f, 0f, 1f, 1f));
            });
            StandIn.Step();
            Assert.False(spare.gameObject.activeSelf);
            // An x of three quarters of the width lies in the right camera's rect (0.5 to 1), and
            // a quarter lies in the left's (0 to 0.5); a y of 100 is inside both.
            Input.SetMousePosition(new Vector3(0.75f * Screen.width, 100f, 0f));
            Assert.Same(right, CameraManager.Current);
            Input.SetMousePosition(new Vector3(0.25f * Screen.width, 100f, 0f));
            Assert.Same(left, CameraManager.Current);

            // Switching turns both screen cameras off and the spare on, and Current then gives the
            // spare although the pointer is still over the left half.
            CameraManager.Instance.SwitchCameras(spare);
            Assert.Equal((false, false, true), (left.gameObject.activeSelf, right.gameObject.activeSelf, spare.gameObject.activeSelf));
            Assert.Same(spare, CameraManager.Current);
        }

        [Fact]
        public void AManagerWithNoCameraRegisteredLogsAnErrorAndGivesNoneUntilSwitchedToOne()
        {
            List<string> logs = Wiring.Logs();
            Camera main = null;
            StandIn.Build(() => main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>());
            // A manager with its default count finds no camera at index 0, logs the error below,
            // and Current is null even though a MainCamera-tagged camera exists, unlike the
            // previous test.
            StandIn.Build(() => new GameObject("CameraManager").AddComponent<CameraManager>());
            Assert.Null(CameraManager.Current);
            Assert.Contains("Error: No camera is set to the index of 0 even though the camera manager is set to 1 cameras", logs);
            CameraManager.Instance.SwitchCameras(main);
            Assert.Same(main, CameraManager.Current);
        }

        [Fact]
        public void SmallHelpersWidenTheHubCameraScrollByProgressAndCopyTheCameraTurn()
        {
            Load("Hub");
            // 60 plus 1080/1920 is 60.5625 at the 1920 by 1080 size the capture test restores,
            // compared to 4 decimal places.
            Assert.Equal(60f + 1080f / 1920f, GameObject.Find("Hub/Main Camera").GetComponent<Camera>().fieldOfView, 4);

            // The main camera is turned 180 degrees about z so the orientation helper has a turn
            // to copy.
            Camera.main.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
            Transform some = null, all = null, upright = null;
            // The unlocked level is set before each Build, so the strip built at level 20 and the
            // one built at level 80 read different progress; with an increment of 2 they stand at
            // x 32 and 142 after one step.
            LevelUnlocker.SetUnlockedLevel(20);
            StandIn.Build(() => some = new GameObject("Strip").AddComponent<CameraAutoScroll>().Set("increment", 2f).transform);
            LevelUnlocker.SetUnlockedLevel(80);
            StandIn.Build(() => all = new GameObject("Strip").AddComponent<CameraAutoScroll>().Set("increment", 2f).transform);
            StandIn.Build(() => upright = new GameObject("Overlay").AddComponent<CameraOrientationCorrection>().transform);
            StandIn.Step();
            Assert.Equal((32f, 142f), (some.position.x, all.position.x));
            Assert.Equal(180f, upright.localEulerAngles.z, 3);
        }

        [Fact]
        public void CaptureKeysWriteNumberedFramesAndSlowMotionEasesTime()
        {
            // Frames land in name plus 1 under Captures, not in the folder called name, which the
            // test creates and later expects to be empty.
            string name = "Test" + Guid.NewGuid().ToString("N"), taken = "Captures/" + name, folder = taken + "1";
            Directory.CreateDirectory(taken);
            // Shrinks the screen to 16 by 9 for the captures; the finally block puts back 1920 by
            // 1080.
            Screen.SetSize(16, 9);
            try
            {
                Screenshot shot = null;
                StandIn.Build(() => shot = new GameObject("Screenshot").AddComponent<Screenshot>().Set("folder", name).Set("frameRate", 30));
                // Holding S for three steps starts capture at the set rate of 30, so each frame
                // advances a fixed 1/30 second.
                Input.SetKey(KeyCode.S, true);
                StandIn.Step(3);
                Assert.Equal((30, 1f / 30f), (Time.captureFramerate, Time.unscaledDeltaTime));
                // Releasing and pressing S again toggles capture off, with captureFramerate back
                // at 0.
                Input.SetKey(KeyCode.S, false);
                Input.SetKey(KeyCode.S, true);
                StandIn.Step();
                Assert.Equal(0, Time.captureFramerate);
                // Holding G for two steps adds one more frame.
                Input.SetKey(KeyCode.G, true);
                StandIn.Step(2);
                string[] frames = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
                // Frames 1 to 3 come from the capture steps and 5 from G; number 4 is skipped.
                Assert.Equal(new[] { "0001 shot.png", "0002 shot.png", "0003 shot.png", "0005 shot.png" }, frames);
                // A PNG file starts with the bytes 137, 80, 78, 71, so this checks that the frame
                // was written as PNG.
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(folder + "/0005 shot.png").Take(4));
                Assert.Empty(Directory.GetFiles(taken));

                // Holding X eases timeScale down to 0.011 or below within 600 steps, then back
                // above 0.99 within 300 more.
                Input.SetKey(KeyCode.X, true);
                Assert.True(StandIn.StepUntil(() => Time.timeScale <= 0.011f, 600));
                StandIn.Step(300);
                Assert.True(Time.timeScale > 0.99f, "timeScale " + Time.timeScale);
                // A timeScale forced to 0 by hand is raised again by the next step.
                Time.timeScale = 0f;
                StandIn.Step();
                Assert.True(Time.timeScale > 0f);
            }
            finally
            {
                Screen.SetSize(1920, 1080);
                Directory.Delete(taken, true);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                // Captures is removed only when nothing else is left in it.
                if (!Directory.EnumerateFileSystemEntries("Captures").Any()) Directory.Delete("Captures");
            }
        }
    }
}
