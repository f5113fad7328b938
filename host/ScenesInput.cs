using UnityEngine;
using UnityEngine.UI;
using Zenrovan.UserInput;

namespace Host
{
    /// <summary>Gamepad, touch and pointer input (area 08) as the levels and the hub hold them.</summary>
    public static partial class GameScenes
    {
        /// <summary>
        /// A level's input: the gamepad cursor (with its states, the in-game menu button and the layout prompt), the
        /// joystick tutorial overlay following the tutorial's steps, and touch tracking over the whole screen.
        /// The hub's cursor has the hub's menu, with the settings, and neither the overlay nor the touch tracking.
        /// </summary>
        private static void BuildInput(string sceneName)
        {
            bool hub = sceneName == "Hub";
            if (!IsLevel(sceneName) && !hub) return;
            StandIn.Build(() =>
            {
                Transform canvas = SceneCanvas();
                if (hub) BuildInGameMenu(false);
                GameObject menu = inGameMenu;
                GameObject menuButton = menu.transform.Find("MenuButton").gameObject;
                GameObject prompt = Ui("ControllerPrompt", canvas, false);
                GameObject cursor = Ui("Cursor", canvas, true, typeof(Image));
                CursorController controller = cursor.AddComponent<CursorController>();
                controller.menuButton = menuButton;
                controller.firstMenuButton = menu.transform.Find("Resume").gameObject;
                controller.highlight = Ui("Highlight", canvas, false);
                controller.tutorialPrompt = prompt;
                controller.tutorialData = Tutorials;
                controller.Set("cursorInGameState", new CursorController.CursorInGameState()).Set("cursorInGameMenuState", new CursorController.CursorInGameMenuState())
                    .Set("cursorInGameHintState", new CursorController.CursorInGameHintState()).Set("cursorHubState", new CursorController.CursorHubState())
                    .Set("cursorIAPState", new CursorController.CursorIAPState()).Set("cursorCutsceneState", new CursorController.CursorCutsceneState())
                    .Set("cursorTutorialState", new CursorController.CursorTutorialState())
                    .Set("controlTutorial1Object", new[] { Ui("Layout1", prompt.transform) }).Set("controlTutorial2Object", new[] { Ui("Layout2", prompt.transform) });
                if (hub)
                {
                    controller.settingsUIController = BuildSettings(menu);
                    return;
                }
                GameObject overlay = Ui("JoystickTutorial", canvas, false, typeof(Animator));
                overlay.AddComponent<JoystickTutorialController>().joystickTutorialAnimator = overlay.GetComponent<Animator>();
                OnTutorialStep(Ui("JoystickTutorialAgent", canvas), overlay.GetComponent<JoystickTutorialController>());
                new GameObject("TouchInput").AddComponent<TouchInput>();
            });
        }
    }
}
