/*
 * These tests exercise `ApplicationUtilities`, a `ScriptableObject` that holds orientation
 * profiles, each with a default mode and a set of allowed screen orientations. They check that
 * toggling cycles through the allowed orientations and can save the result in `PlayerPrefs`, that
 * a profile can be chosen by key, and that locking uses the device's last real orientation. They
 * also check that boot restores the saved orientation and that `OpenURL` passes its address on.
 * `Utilities` builds an instance from private fields and counts every raise of the static
 * orientation-changed event in `changes`.
 */
using Host;
using UnityEngine;
using Xunit;
using Zenrovan;
using Zenrovan.Utility;

namespace Game.Tests
{
    /// <summary>Orientation profiles, the saved orientation and OpenURL (01.6-01.8).</summary>
    public class OrientationTests : EngineTest
    {
        /// <summary>
        /// Each test gets a new class instance, so the count starts at 0 and counts only the events
        /// raised after `Utilities` subscribes in that test.
        /// </summary>
        private int changes;

        private ApplicationUtilities Utilities(bool save, params ApplicationUtilities.OrientationSetting[] settings)
        {
            // The event is static, so the handler is attached to the type rather than to the
            // instance created below.
            ApplicationUtilities.onOrientationChanged += () => changes++;
            return ScriptableObject.CreateInstance<ApplicationUtilities>().Set("saveOrientation", save).Set("orientationSettings", settings);
        }

        private static ApplicationUtilities.OrientationSetting Setting(string key, ScreenOrientation mode, bool left, bool right, bool portrait, bool upsideDown)
        {
            return new ApplicationUtilities.OrientationSetting { key = key, mode = mode, allowLandscapeLeft = left, allowLandscapeRight = right, allowPortrait = portrait, allowPortraitUpsideDown = upsideDown };
        }

        [Fact]
        public void ToggleStepsThroughTheAllowedOrientationsAndSaves()
        {
            // This profile allows left, right and upside down but not portrait, so three toggles
            // from the left go to the right, then upside down, then left again, skipping portrait;
            // each toggle raises one event and saves the new orientation.
            ApplicationUtilities utilities = Utilities(true, Setting("all", ScreenOrientation.LandscapeLeft, true, true, false, true));
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            utilities.ToggleDeviceOrientation();
            Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
            utilities.ToggleDeviceOrientation();
            Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
            utilities.ToggleDeviceOrientation();
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            Assert.Equal((int)ScreenOrientation.LandscapeLeft, PlayerPrefs.GetInt("SavedOrientation"));
            Assert.Equal(3, changes);
            Assert.False(Screen.autorotateToPortrait);
        }

        [Fact]
        public void ToggleSkipsDisallowedOrientations()
        {
            // With only the left orientation allowed, toggling from portrait lands there, and
            // because saving is off, no key is written.
            ApplicationUtilities utilities = Utilities(false, Setting("left", ScreenOrientation.LandscapeLeft, true, false, false, false));
            Screen.orientation = ScreenOrientation.Portrait;
            utilities.ToggleDeviceOrientation();
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            Assert.False(PlayerPrefs.HasKey("SavedOrientation"));
        }

        [Fact]
        public void ToggleWithNothingAllowedLeavesTheOrientation()
        {
            ApplicationUtilities utilities = Utilities(false);
            Screen.orientation = ScreenOrientation.LandscapeRight;
            // With no profiles at all, the toggle leaves the orientation as it is but still raises
            // the event once.
            utilities.ToggleDeviceOrientation();
            Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void SetOrientationSettingAppliesTheProfileOrOnlyRaisesTheEvent()
        {
            ApplicationUtilities utilities = Utilities(false, Setting("land", ScreenOrientation.LandscapeLeft, true, true, false, false),
                Setting("port", ScreenOrientation.Portrait, false, false, true, false));
            utilities.SetOrientationSetting("port");
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            Assert.True(Screen.autorotateToPortrait);
            // `Assert.Same` shows that `CurrentOrientation` is the profile object from the array
            // itself, the second element, not a copy.
            Assert.Same(utilities.CurrentOrientation, ((ApplicationUtilities.OrientationSetting[])utilities.Get("orientationSettings"))[1]);

            // An unknown key leaves the screen in portrait and still raises the event, making 2 in
            // all, but the current profile becomes the first one, "land".
            utilities.SetOrientationSetting("missing");
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            Assert.Equal(2, changes);
            Assert.Equal("land", utilities.CurrentOrientation.key);
        }

        [Fact]
        public void AutoLockUsesTheLastDeviceOrientation()
        {
            ApplicationUtilities utilities = Utilities(false, Setting("land", ScreenOrientation.LandscapeLeft, true, true, false, false));
            Load("MainMenu");
            Input.SetDeviceOrientation(DeviceOrientation.LandscapeRight);
            StandIn.Step();
            // The device reports landscape right for one frame, then lies face up.
            Input.SetDeviceOrientation(DeviceOrientation.FaceUp);
            StandIn.Step();
            // The lock takes landscape right, the last flat orientation, instead of face up, which
            // has no screen equivalent, and it raises no event.
            utilities.AutoLockOrientation("land");
            Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
            Assert.True(Screen.autorotateToLandscapeRight);
            Assert.Equal(0, changes);
        }

        [Fact]
        public void BootRestoresTheSavedOrientation()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            PlayerPrefs.SetInt("SavedOrientation", (int)ScreenOrientation.PortraitUpsideDown);
            // Booting the assembly that holds `ApplicationUtilities` replaces the landscape-left
            // orientation set above with the saved upside-down portrait.
            StandIn.Boot(typeof(ApplicationUtilities).Assembly);
            Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
        }

        [Fact]
        public void OpenURLOpensTheGivenAddress()
        {
            Utilities(false).OpenURL("https://example.com/");
            Assert.Equal("https://example.com/", Application.LastOpenedURL);
        }
    }
}
