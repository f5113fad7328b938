/*
 * Holds one frame of gamepad state in public fields that other components read after a reader
 * method fills them. On the Rewired path, InitializeRewired looks up a Player by playerId. After
 * that, ReadRewiredInput claims a joystick if the player has none and polls named actions each
 * frame. The other three readers map fixed legacy joystick buttons and "Axis N" names into the
 * same fields. ReadInput is a delegate slot, so callers can poll whichever reader was assigned
 * without knowing which one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenrovan.Events;
using Zenrovan.SceneUtility;
using Zenrovan;
using Rewired;

public class ControllerInput
{
    /// <summary>
    /// Assigned outside this class, and callers such as the cutscene check it for null before
    /// invoking it. Each invocation overwrites the fields below with the current frame's values.
    /// </summary>
    public Action ReadInput;

    public float leftStickX;
    public float leftStickY;
    public float rightStickX;
    public float rightStickY;
    public bool leftStickUp;
    public bool leftStickDown;
    public bool leftStickLeft;
    public bool leftStickRight;
    public bool leftStick;
    public bool rightStick;
    public bool buttonX;
    public bool buttonY;
    public bool buttonA;
    public bool buttonB;
    public bool up;
    public bool down;
    public bool left;
    public bool right;
    public float leftTrigger;
    public float rightTrigger;
    public bool leftShoulderPad;
    public bool rightShoulderPad;
    public bool select;
    public bool start;
    public int playerId;
    private Player player;

    /// <summary>
    /// Seconds a direction or trigger must be held before the Rewired timed-press check also
    /// reports it. Holding therefore keeps registering after the press frame.
    /// </summary>
    private float longPressTime = .3f;

    /// <summary>
    /// True if any button flag is set or any axis value is nonzero, so even slight stick drift
    /// counts. The leftStickUp/Down/Left/Right flags are not checked.
    /// </summary>
    public bool HasInput()
    {
        return buttonA || buttonB || buttonX || buttonY ||
        leftStick || rightStick ||
        leftShoulderPad || rightShoulderPad ||
        start || select ||
        up || down || left || right ||
        leftStickX != 0 || leftStickY != 0 ||
        rightStickX != 0 || rightStickY != 0 ||
        leftTrigger != 0 || rightTrigger != 0;
    }

    /// <summary>
    /// Must run before ReadRewiredInput, which dereferences player without a null check.
    /// </summary>
    public void InitializeRewired()
    {
        player = ReInput.players.GetPlayer(playerId);

        // With exactly one joystick connected and none on this player, that joystick is attached
        // up front. With two or more, ReadRewiredInput later attaches the last active one instead.
        if (player.controllers.joystickCount == 0 && ReInput.controllers.joystickCount == 1)
        {
            player.controllers.AddController(ReInput.controllers.Joysticks[0], true);
        }
    }

    public void ReadRewiredInput()
    {
        // Re-checked every frame, so a controller that connects later is attached as soon as the
        // player has none.
        if (player.controllers.joystickCount == 0)
        {
            Joystick joystick =  ReInput.controllers.GetLastActiveController<Joystick>();

            if (joystick != null)
            {
                player.controllers.AddController(joystick, true);
            }
        }

        // GetButtonDown is true only on the frame the action goes down, so holding A yields a
        // single true.
        buttonA = player.GetButtonDown("ButtonA");
        buttonB = player.GetButtonDown("ButtonB");
        buttonX = player.GetButtonDown("ButtonX");
        buttonY = player.GetButtonDown("ButtonY");
        
        leftStick = player.GetButtonDown("LeftStick");
        rightStick = player.GetButtonDown("RightStick");

        leftStickX = player.GetAxis("LeftStickX");
        leftStickY = player.GetAxis("LeftStickY");
        rightStickX = player.GetAxis("RightStickX");
        rightStickY = player.GetAxis("RightStickY");

        // Directions come from the positive and negative sides of the LeftStickX and LeftStickY
        // axis actions. Each flag is true on the press frame and again once held past
        // longPressTime; for example, holding left past 0.3 s sets leftStickLeft again.
        leftStickUp = player.GetButtonDown("LeftStickY") || player.GetButtonTimedPress("LeftStickY", longPressTime);
        leftStickDown = player.GetNegativeButtonDown("LeftStickY") || player.GetNegativeButtonTimedPress("LeftStickY", longPressTime);
        leftStickLeft = player.GetNegativeButtonDown("LeftStickX") || player.GetNegativeButtonTimedPress("LeftStickX", longPressTime);
        leftStickRight = player.GetButtonDown("LeftStickX") || player.GetButtonTimedPress("LeftStickX", longPressTime);
        
        leftShoulderPad = player.GetButtonDown("LeftShoulderPad");
        rightShoulderPad = player.GetButtonDown("RightShoulderPad");

        // Triggers are reported as 0 or 1 rather than analog depth, so here they behave like
        // buttons with the same hold rule as the directions.
        leftTrigger = (player.GetButtonDown("LeftTrigger") || player.GetButtonTimedPress("LeftTrigger", longPressTime)) ? 1 : 0;
        rightTrigger = (player.GetButtonDown("RightTrigger") || player.GetButtonTimedPress("RightTrigger", longPressTime)) ? 1 : 0;

        start = player.GetButtonDown("Start");
        select = player.GetButtonDown("Select");

        up = player.GetButtonDown("Up") || player.GetButtonTimedPress("Up", longPressTime);
        down = player.GetButtonDown("Down") || player.GetButtonTimedPress("Down", longPressTime);
        left = player.GetButtonDown("Left") || player.GetButtonTimedPress("Left", longPressTime);
        right = player.GetButtonDown("Right") || player.GetButtonTimedPress("Right", longPressTime);
    }

    public void Vibrate(float duration)
    {
        
    }

    //Not Added To Rewired Yet.
    public void ReadNvidiaShieldInput()
    {
        // Legacy GetKeyDown also fires only on the press frame. This reader and the Razer one
        // never write the trigger fields, so those keep whatever an earlier reader stored.
        buttonA = Input.GetKeyDown(KeyCode.JoystickButton9);
        buttonB = Input.GetKeyDown(KeyCode.JoystickButton8);
        buttonX = Input.GetKeyDown(KeyCode.JoystickButton7);
        buttonY = Input.GetKeyDown(KeyCode.JoystickButton6);

        leftStick = Input.GetKeyDown(KeyCode.JoystickButton3);
        rightStick = Input.GetKeyDown(KeyCode.JoystickButton2);

        leftStickX = Input.GetAxis("Axis 1");
        leftStickY = Input.GetAxis("Axis 2");
        rightStickX = Input.GetAxis("Axis 3");
        rightStickY = Input.GetAxis("Axis 4");

        leftShoulderPad = Input.GetKeyDown(KeyCode.JoystickButton5);
        rightShoulderPad = Input.GetKeyDown(KeyCode.JoystickButton4);

        start = Input.GetKeyDown(KeyCode.JoystickButton0);
        select = Input.GetKeyDown(KeyCode.JoystickButton11);

        // The d-pad is read from the sign of an axis, so up and down can never both be true, and
        // there is no hold-to-repeat.
        up = (Input.GetAxis("Axis 6") > 0);
        down = (Input.GetAxis("Axis 6") < 0);
        left = (Input.GetAxis("Axis 5") < 0);
        right = (Input.GetAxis("Axis 5") > 0);
    }

    public void ReadXBoxInput()
    {
        buttonA = Input.GetKeyDown(KeyCode.JoystickButton0);
        buttonB = Input.GetKeyDown(KeyCode.JoystickButton1);
        buttonX = Input.GetKeyDown(KeyCode.JoystickButton2);
        buttonY = Input.GetKeyDown(KeyCode.JoystickButton3);

        leftStick = Input.GetKeyDown(KeyCode.JoystickButton8);
        rightStick = Input.GetKeyDown(KeyCode.JoystickButton9);

        leftStickX = Input.GetAxis("Axis 1");
        leftStickY = Input.GetAxis("Axis 2");
        rightStickX = Input.GetAxis("Axis 4");
        rightStickY = Input.GetAxis("Axis 5");

        leftShoulderPad = Input.GetKeyDown(KeyCode.JoystickButton4);
        rightShoulderPad = Input.GetKeyDown(KeyCode.JoystickButton5);

        // Unlike the Rewired path, triggers here pass through as analog values.
        leftTrigger = Input.GetAxis("Axis 9");
        rightTrigger = Input.GetAxis("Axis 10");

        start = Input.GetKeyDown(KeyCode.JoystickButton7);
        select = Input.GetKeyDown(KeyCode.JoystickButton6);

        up = (Input.GetAxis("Axis 7") > 0);
        down = (Input.GetAxis("Axis 7") < 0);
        left = (Input.GetAxis("Axis 6") < 0);
        right = (Input.GetAxis("Axis 6") > 0);
    }

    /// <summary>
    /// Matches the Xbox reader's face, stick-click and shoulder buttons and Start, but uses Axis
    /// 3/4 for the right stick, Axis 5/6 for the d-pad and button 12 for Select.
    /// </summary>
    public void ReadRazerInput()
    {
        buttonA = Input.GetKeyDown(KeyCode.JoystickButton0);
        buttonB = Input.GetKeyDown(KeyCode.JoystickButton1);
        buttonX = Input.GetKeyDown(KeyCode.JoystickButton2);
        buttonY = Input.GetKeyDown(KeyCode.JoystickButton3);

        leftStick = Input.GetKeyDown(KeyCode.JoystickButton8);
        rightStick = Input.GetKeyDown(KeyCode.JoystickButton9);

        leftStickX = Input.GetAxis("Axis 1");
        leftStickY = Input.GetAxis("Axis 2");
        rightStickX = Input.GetAxis("Axis 3");
        rightStickY = Input.GetAxis("Axis 4");

        leftShoulderPad = Input.GetKeyDown(KeyCode.JoystickButton4);
        rightShoulderPad = Input.GetKeyDown(KeyCode.JoystickButton5);

        start = Input.GetKeyDown(KeyCode.JoystickButton7);
        select = Input.GetKeyDown(KeyCode.JoystickButton12);

        up = (Input.GetAxis("Axis 6") > 0);
        down = (Input.GetAxis("Axis 6") < 0);
        left = (Input.GetAxis("Axis 5") < 0);
        right = (Input.GetAxis("Axis 5") > 0);
    }
}
