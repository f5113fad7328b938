/*
 * Exercises the pooled audio manager, audio players and collections, mixer controls, tween and
 * animator helpers, and the localization manager with its label components. Each fact builds
 * objects inside StandIn.Build and advances frames with StandIn.Step. Sounds are tracked by the
 * played clip's or collection's instance ID unless an integer key is given. The facts check that a
 * key's source is replaced, reused from its setting's pool, and freed once its clip ends, is
 * killed or fades to silence. Clip makes clips of exact length, and the local Asset and Player
 * helpers create named assets and a configured AudioPlayer.
 */
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Zenrovan;
using Zenrovan.Animations;
using Zenrovan.Audio;
using Zenrovan.UserInput;

namespace Game.Tests
{
    /// <summary>Pooled keyed audio, tween and animator helpers, and localization (09).</summary>
    public class AudioLocalizationTests : EngineTest
    {
        /// <summary>
        /// One channel at 1000 samples per second, so seconds * 1000 samples make a clip exactly
        /// that long: Clip("Hit", 2f) holds 2000 samples, which is 2 seconds.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }
        private static T Asset<T>(string name) where T : ScriptableObject { var asset = ScriptableObject.CreateInstance<T>(); asset.name = name; return asset; }
        private static AudioManager Audio => AudioManager.Instance;

        private static AudioPlayer Player(AudioSetting setting, float fadeTime = 1f)
        {
            AudioPlayer player = null;
            StandIn.Build(() => player = new GameObject("Player").AddComponent<AudioPlayer>().Set("setting", setting).Set("fadeTime", fadeTime));
            return player;
        }

        #region Audio
        [Fact]
        public void ACollectionPlaysARandomClipWhereAsked()
        {
            AudioClip a = Clip("A", 1f), b = Clip("B", 1f);
            AudioCollection collection = Asset<AudioCollection>("Hits").Set("setting", Asset<AudioSetting>("Effects")).Set("audios", new[] { a, b });
            var where = new GameObject("Where");
            where.transform.position = new Vector3(3f, 2f, 0f);
            // One random pick for each of the three placements; the expectations show the plain
            // play sits at the origin and the local one is parented to Where.
            collection.PlayRandomClip();
            collection.PlayRandomWorldClip(where.transform);
            collection.PlayRandomLocalClip(where.transform);
            AudioSource[] playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
            Assert.Equal(3, playing.Length);
            Assert.All(playing, s => Assert.True(collection.Contains(s.clip)));
            Assert.Single(playing, s => s.transform.position == Vector3.zero);
            Assert.Single(playing, s => s.transform.parent == where.transform);
            Assert.False(collection.Contains(Clip("C", 1f)));
            // Sources are tracked under each clip's instance ID, so one of the two IDs must be
            // playing.
            Assert.True(Audio.IsPlaying(a.GetInstanceID()) || Audio.IsPlaying(b.GetInstanceID()));
        }

        [Fact]
        public void APooledOneShotIsKilledAfterItsClipAndItsSourceReused()
        {
            AudioSetting setting = Asset<AudioSetting>("Effects");
            setting.volume = 0.5f;
            setting.maxDistance = 40f;
            AudioClip clip = Clip("Hit", 1f);
            AudioSource source = Audio.PlayWorldAudio(clip, new Vector3(1f, 0f, 0f), setting);
            // Pooled sources are named after their setting; Replace strips a " (1)" suffix so the
            // check does not depend on which duplicate name the object got.
            Assert.Equal("Audio Source Effects(Clone)", source.name.Replace(" (1)", ""));
            Assert.Equal((0.5f, 40f, true), (source.volume, source.maxDistance, source.isPlaying));
            Assert.Same(source, Audio.GetAudioSource(clip.GetInstanceID()));
            // The one-second clip is still playing after 66 steps and has been freed by 76;
            // freeing deactivates the source instead of destroying it.
            StandIn.Step(66);
            Assert.True(Audio.IsPlaying(clip.GetInstanceID()));
            StandIn.Step(10);
            Assert.False(Audio.IsPlaying(clip.GetInstanceID()));
            Assert.False(source.gameObject.activeSelf);
            // The deactivated source is handed out again for the next play, here under the
            // explicit key 7, and killing that key leaves nothing registered.
            Assert.Same(source, Audio.PlayWorldAudio(clip, Vector3.zero, setting, 7));
            Audio.KillAudio(7);
            Assert.Null(Audio.GetAudio(7));
        }

        [Fact]
        public void ASourceFreedFromALocalPlayStaysWhereItIsNextPlayedInTheWorld()
        {
            AudioSetting setting = Asset<AudioSetting>("Effects");
            AudioPlayer caller = Player(setting);
            AudioClip clip = Clip("Hit", 1f);
            caller.PlayLocalAudio(clip);
            AudioSource source = Audio.GetAudioSource(clip.GetInstanceID());
            StandIn.Step(76);
            // After the local play ends, the freed source, until then a child of caller, is reused
            // for a world play at (2,0,0).
            Assert.Same(source, Audio.PlayWorldAudio(clip, new Vector3(2f, 0f, 0f), setting));
            caller.transform.position = new Vector3(5f, 0f, 0f);
            Object.Destroy(caller.gameObject);
            StandIn.Step();
            // Moving and then destroying the former parent leaves the source alive and where the
            // world play put it, so the reuse has detached it from caller.
            Assert.True(source);
            Assert.Equal(new Vector3(2f, 0f, 0f), source.transform.position);
        }

        [Fact]
        public void ASecondPlayUnderAKeyOutlivesTheFirstsTimerAndReplacesALoop()
        {
            AudioSetting setting = Asset<AudioSetting>("Effects");
            AudioSource first = Audio.PlayWorldAudio(Clip("Short", 1f), Vector3.zero, setting, 5);
            StandIn.Step(30);
            // Same key 5 with a two-second clip: the short clip's end-of-clip timer, which falls
            // within the next 50 steps, must not free the key now held by the longer clip.
            AudioSource second = Audio.PlayWorldAudio(Clip("Long", 2f), Vector3.zero, setting, 5);
            StandIn.Step(50);
            Assert.True(Audio.IsPlaying(5));
            Assert.Same(second, Audio.GetAudioSource(5));
            Assert.False(first.gameObject.activeSelf);
            AudioSetting loop = Asset<AudioSetting>("Loop");
            loop.looping = true;
            AudioSource looping = Audio.PlayWorldAudio(Clip("Loop", 1f), Vector3.zero, loop, 6);
            // A second play under key 6 frees the looping source that held it, with no step in
            // between.
            Audio.PlayWorldAudio(Clip("Other", 1f), Vector3.zero, loop, 6);
            Assert.False(looping.gameObject.activeSelf);
        }

        [Fact]
        public void AFadeStepsTheVolumeAndAFadeToSilenceKillsTheSound()
        {
            AudioSetting loop = Asset<AudioSetting>("Loop");
            loop.looping = true;
            AudioSource source = Audio.PlayWorldAudio(Clip("Loop", 1f), Vector3.zero, loop, 9);
            Audio.FadeAudio(source, 9, 0.5f, 1f);
            StandIn.Step(6);
            // Six steps into a one-second fade toward 0.5, the volume has only begun to fall, so
            // it lies between 0.85 and 0.97.
            Assert.InRange(source.volume, 0.85f, 0.97f);
            Audio.FadeAudio(source, 9, 0f, 1f);
            StandIn.Step(100);
            Assert.Equal(0f, source.volume);
            // A fade that reaches 0 also kills the sound, so key 9 is free.
            Assert.False(Audio.IsPlaying(9));

            // A sound killed mid-fade: its pooled source plays the next sound untouched by the old fade.
            Assert.Same(source, Audio.PlayWorldAudio(Clip("Loop", 1f), Vector3.zero, loop, 9));
            Audio.FadeAudio(source, 9, 0f, 1f);
            StandIn.Step(10);
            Audio.KillAudio(9);
            // Killed mid-fade, the same pooled source comes back for Next.
            Assert.Same(source, Audio.PlayWorldAudio(Clip("Next", 1f), Vector3.zero, loop, 9));
            StandIn.Step(100);
            Assert.True(Audio.IsPlaying(9));
            // After 100 steps the abandoned fade has neither lowered the volume nor killed the
            // key; the source keeps the setting's volume.
            Assert.Equal(loop.volume, source.volume);
        }

        [Fact]
        public void APlayerFadesInFromSilenceAndSkipsAClipStillPlaying()
        {
            AudioSetting setting = Asset<AudioSetting>("Music");
            setting.volume = 0.8f;
            AudioPlayer player = Player(setting, 0.5f);
            AudioClip song = Clip("Song", 10f);
            player.FadeToAudio(song);
            AudioSource source = Audio.GetAudioSource(song.GetInstanceID());
            // FadeToAudio starts the source near zero, parented to the player, and over 40 steps
            // raises it to the setting's 0.8.
            Assert.InRange(source.volume, 0f, 0.05f);
            Assert.Same(player.transform, source.transform.parent);
            StandIn.Step(40);
            Assert.Equal(0.8f, source.volume, 3);
            // The song is still playing under its clip's key, so this call starts no second
            // source.
            player.PlayWorldAudioIfNotPlaying(song);
            Assert.Equal(1, Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying));
            player.FadeOutAudio(song);
            StandIn.Step(40);
            Assert.False(Audio.IsPlaying(song.GetInstanceID()));
            AudioCollection collection = Asset<AudioCollection>("Steps").Set("setting", setting).Set("audios", new[] { song });
            // A collection is keyed by its own instance ID, so the second call finds the first
            // one's sound still playing and adds nothing.
            player.PlayRandomWorldAudioIfNotPlaying(collection);
            player.PlayRandomWorldAudioIfNotPlaying(collection);
            Assert.Equal(1, Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying));
            Assert.True(Audio.IsPlaying(collection.GetInstanceID()));
        }

        [Fact]
        public void ASettingConfiguresItsPoolAndItsEffectsVaryEveryPlay()
        {
            AudioMixerGroup group = new AudioMixer().AddGroup("Effects");
            AudioSetting setting = Asset<AudioSetting>("Varied");
            setting.mixerGroup = group;
            setting.spatialBlend = 1f;
            // A start position range of 0.5 to 0.5 always picks half the clip, so on the 2-second
            // clip each source starts at time 1; volume is drawn from 0.1 to 0.9.
            RandomizeAudio randomize = Asset<RandomizeAudio>("Randomize").Set("startPositionRange", new Vector2(0.5f, 0.5f));
            randomize.volumeRange = new Vector2(0.1f, 0.9f);
            setting.effectObjects = new AudioEffect[] { randomize };
            // A fixed seed makes the four random volumes repeatable.
            Random.InitState(3);
            AudioClip clip = Clip("Hit", 2f);
            // The distinct keys 100 to 103 keep the four plays on separate sources, so none
            // replaces another.
            float[] volumes = Enumerable.Range(0, 4).Select(i => Audio.PlayWorldAudio(clip, Vector3.zero, setting, 100 + i)).Select(s =>
            {
                Assert.Equal((group, 1f, 1f, false), (s.outputAudioMixerGroup, s.spatialBlend, s.time, s.playOnAwake));
                return s.volume;
            }).ToArray();
            Assert.All(volumes, v => Assert.InRange(v, 0.1f, 0.9f));
            Assert.True(volumes.Distinct().Count() > 1);
        }

        [Fact]
        public void AMixerControlStartsFromTheSavedLevelAndSavesChanges()
        {
            var mixer = new AudioMixer();
            mixer.Expose("MusicVolume", 0f);
            // The saved level is stored under MixerControl plus the parameter name, and this -20
            // is expected to win over the control's own value of -5.
            PlayerPrefs.SetFloat("MixerControlMusicVolume", -20f);
            Slider slider = null;
            MixerControl control = null, toggle = null;
            StandIn.Build(() =>
            {
                slider = new GameObject("Music").AddComponent<Slider>();
                // A slider's range starts at 0 by default, which could not hold -20.
                slider.minValue = -80f;
                control = slider.gameObject.AddComponent<MixerControl>().Set("audioMixer", mixer).Set("parameterName", "MusicVolume").Set("value", -5f);
                var effects = new GameObject("Effects").AddComponent<Toggle>();
                toggle = effects.gameObject.AddComponent<MixerControl>().Set("audioMixer", mixer).Set("parameterName", "MusicVolume")
                    .Set("isToggle", true).Set("onValue", 0f).Set("offValue", -80f);
            });
            StandIn.Step();
            Assert.Equal(-20f, slider.value);
            Assert.Equal(-20f, control.Value);
            control.SetValue(-10f);
            Assert.Equal(-10f, PlayerPrefs.GetFloat("MixerControlMusicVolume"));
            // Switching the toggle off writes its offValue of -80 to the shared MusicVolume
            // parameter.
            toggle.Toggle(false);
            Assert.Equal((-80f, false), (mixer.GetFloat("MusicVolume", out float off) ? off : 1f, toggle.IsOn));
            PlayerPrefs.SetFloat("MixerControlMusicVolume", 5f);
            // Toggling leaves the saved level alone: the 5 written directly survives a second
            // Toggle(false).
            toggle.Toggle(false);
            Assert.Equal(5f, PlayerPrefs.GetFloat("MixerControlMusicVolume"));
            // Writing the public field and stepping once is enough for Value to pick up -30.
            control.value = -30f;
            StandIn.Step();
            Assert.Equal(-30f, control.Value);
        }
        #endregion

        #region Tweens and animators
        [Fact]
        public void TweenAssetsPlayUnderTheirLocks()
        {
            DotweenAnimator animator = null;
            StandIn.Build(() => animator = new GameObject("Block").AddComponent<DotweenAnimator>());
            // Turn snaps to 90 degrees; Move uses a TYPE lock and Grow a COMPLETE lock.
            DotweenRotation turn = Asset<DotweenRotation>("Turn").Set("degrees", 90f).Set("axis", Vector3.forward).Set("snapAngle", 90f).Set("duration", 0.5f);
            DotweenMovement move = Asset<DotweenMovement>("Move").Set("movement", new Vector3(2f, 0f, 0f)).Set("duration", 0.5f).Set("lockType", DotweenAnimation.AnimationLock.TYPE);
            DotweenScale grow = Asset<DotweenScale>("Grow").Set("scale", Vector3.one).Set("duration", 0.5f).Set("lockType", DotweenAnimation.AnimationLock.COMPLETE);
            animator.PlayAnimation(turn);
            // Each asset is played twice back to back. After 40 steps the rotation reads 90 and x
            // reads 2, so neither repeat added a second run.
            animator.PlayAnimation(turn);
            animator.PlayAnimation(move);
            animator.PlayAnimation(move);
            StandIn.Step(40);
            Assert.Equal(90f, animator.transform.eulerAngles.z, 2);
            Assert.Equal(2f, animator.transform.position.x, 3);
            animator.PlayAnimation(grow);
            // While Grow runs under its COMPLETE lock, this turn is expected to add nothing.
            // Grow's Vector3.one ends with scale x at 2, one on top of the starting 1.
            animator.PlayAnimation(turn);
            StandIn.Step(40);
            Assert.Equal(90f, animator.transform.eulerAngles.z, 2);
            Assert.Equal(2f, animator.transform.localScale.x, 3);
            // With nothing running, the same turn now carries the block from 90 to 180 degrees.
            animator.PlayAnimation(turn);
            StandIn.Step(40);
            Assert.Equal(180f, animator.transform.eulerAngles.z, 2);
        }

        [Fact]
        public void AnInputAnimationWritesItsParameterEachFrame()
        {
            Animator animator = null;
            var input = Asset<CrossPlatformUserInput>("Input");
            StandIn.Build(() =>
            {
                var go = new GameObject("Puppet");
                animator = go.AddComponent<Animator>();
                // The nested enum is looked up by its name as written, as non-public, and parsed
                // to FLOAT so the axis is written as a float parameter.
                go.AddComponent<InputAnimation>().Set("inputObject", input).Set("inputAxis", "Horizontal").Set("parameterKey", "Turn")
                    .Set("type", System.Enum.Parse(typeof(InputAnimation).GetNestedType("ParamterType", System.Reflection.BindingFlags.NonPublic), "FLOAT"));
            });
            // One step later, the Horizontal axis value of 0.5 shows up in the Turn parameter.
            CrossPlatformInputManager.SetAxis("Horizontal", 0.5f);
            StandIn.Step();
            Assert.Equal(0.5f, animator.GetFloat("Turn"));
        }

        [Fact]
        public void ASpeedAnimatorFollowsThePlayersRigidbody()
        {
            Animator animator = null;
            Rigidbody body = null;
            StandIn.Build(() =>
            {
                var player = new GameObject("Car") { tag = "Player" };
                body = player.AddComponent<Rigidbody>();
                player.AddComponent<RigidbodyExtension>();
                animator = new GameObject("Dial").AddComponent<Animator>();
                animator.gameObject.AddComponent<SpeedAnimator>();
            });
            body.isKinematic = false;
            // Velocity (3, 0, 4) has magnitude 5, the speed the dial is expected to read after two
            // steps.
            body.velocity = new Vector3(3f, 0f, 4f);
            StandIn.Step(2);
            Assert.Equal(5f, animator.GetFloat("Speed"), 3);
        }
        #endregion

        #region Localization
        [Fact]
        public void TheStartScenesManagerLooksUpTheLanguageAndKeepsAcrossScenes()
        {
            // French is set before either scene loads. Reading the manager after C1Level1 checks
            // that the instance survives the scene change with that language.
            Application.SetSystemLanguage(SystemLanguage.French);
            Load("MainMenu");
            Load("C1Level1");
            LocalizationManager manager = LocalizationManager.Instance;
            Assert.NotNull(manager);
            Assert.Equal("French", manager.GetLanguage());
            Assert.Equal("Chapter 3", manager.GetLocalizedString("Chapter3"));
            // A key with no entry comes back unchanged.
            Assert.Equal("NO_SUCH_KEY", manager.GetLocalizedString("NO_SUCH_KEY"));
            int changes = 0;
            manager.OnLanguageChanged += () => changes++;
            // Setting the language already in use raises no event, so only the switch to English
            // counts, and that choice is saved under SelectedLanguage.
            manager.SetLanguage("French");
            manager.SetLanguage("English");
            Assert.Equal((1, "English"), (changes, PlayerPrefs.GetString("SelectedLanguage")));
            // Restores the system language so later facts do not start in French.
            Application.SetSystemLanguage(SystemLanguage.English);
        }

        [Fact]
        public void LabelsShowTheirKeysTextAndFollowLanguageChangesAndNewKeys()
        {
            Load("MainMenu");
            Text label = null;
            TextMeshProUGUI tmp = null;
            StandIn.Build(() =>
            {
                label = new GameObject("Label").AddComponent<Text>();
                // The label's starting text is its key; LocalizeText swaps it for the translation,
                // and LocalizeTMPText also adds its append suffix.
                label.text = "ChapterName2";
                label.gameObject.AddComponent<LocalizeText>();
                tmp = new GameObject("Tmp").AddComponent<TextMeshProUGUI>();
                tmp.text = "Chapter4";
                tmp.gameObject.AddComponent<LocalizeTMPText>().Set("append", "!");
            });
            Assert.Equal(("Chapter 2", "Chapter 4!"), (label.text, tmp.text));
            label.text = "Chapter5";
            // ReLocalize takes the label's current text as the new key.
            label.GetComponent<LocalizeText>().ReLocalize();
            Assert.Equal("Chapter 5", label.text);
            label.text = "stale";
            // The label returns to Chapter 5 over the stale text, so it keeps the key from its
            // last localization rather than rereading its text.
            LocalizationManager.Instance.SetLanguage("German");
            Assert.Equal(("Chapter 5", "Chapter 4!"), (label.text, tmp.text));
            Object.DestroyImmediate(label.gameObject);
            LocalizationManager.Instance.SetLanguage("English");
        }
        #endregion
    }
}
