using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// The basic user input from the application, updates touch input
    /// </summary>
    public class TouchInput : Singleton<TouchInput> {

        //Constants
        public const int POSITION = 0;
        public const int DELTA_POSITION = 1;

        public const int ROTATION = 2;
        public const int DELTA_ROTATION = 3;

        public const int START_VECTOR = 4;

        public const int DISTANCE = 5;
        public const int DELTA_DISTANCE = 6;

        #region Touch Data Management

        // The touches
        private static List<TouchInfo> touches = new List<TouchInfo>();

        #endregion

        #region Gestures

        // The different gestures we can use
        private GestureInfo rotationGesture = new GestureInfo("Rotation Gesture");
        private GestureInfo panGesture = new GestureInfo("Pan Gesture");
        private GestureInfo pinchGesture = new GestureInfo("Pinch Gesture");

        #endregion

        #region Inspector Settings

        [Header("General")]
        [Tooltip("If multi touch input should be enabled")]
        [SerializeField]
        private bool multiTouchEnabled = true;
        [Tooltip("The area of the screen that we detect touches, values are percentages")]
        [SerializeField]
        private Rect touchArea = new Rect(0, 0, 1, 1);

        [Tooltip("The input key to set for the rotation")]
        [SerializeField]
        private string rotationInputKey = "Horizontal";
        [Tooltip("If we should listen for the rotation gesture, two fingers that are a certain distance apart and rotated around each other")]
        [SerializeField]
        [Header("Rotation Gesture")]
        private bool checkRotationGesture;
        [Tooltip("The minimum width of the rotation gesture as a percentage of the screen width")]
        [SerializeField]
        private float minRotationGestureWidth = 0.25f;
        [Tooltip("The minimum rotation gesture angle that must occur before we trigger the gesture as a percentage of the screen width")]
        [SerializeField]
        private float minRotationGestureMovement = 0.001f;

        [Tooltip("The input key to set for the rotation")]
        [SerializeField]
        private string panInputKey = "Vertical";
        [Tooltip("If we should listen to the pan gesture which is two fingers dragged together")]
        [SerializeField]
        [Header("Pan Gesture")]
        private bool checkPanGesture;
        [Tooltip("How strict we need to be when checking for a pan as a percentage of the screen width, lower means more strict, higher is easier to detect")]
        [SerializeField]
        private float panGestureDetectionDampening = 0.1f;
        [Tooltip("The minimum distances the finger must move to trigger a pan gesture")]
        [SerializeField]
        private float minPanGestureMovement = 0.01f;

        [Tooltip("The input key for the pinch gesture")]
        [SerializeField]
        private string pinchInputKey = "Mouse ScrollWheel";
        [Tooltip("If we should listen for the pinch gesture, which is two fingers either moving together or apart")]
        [SerializeField]
        [Header("Pinch Gesture")]
        private bool checkPinchGesture;
        [Tooltip("The minimum pinch gesture movement before triggering the gesture")]
        [SerializeField]
        private float minPinchGestureMovement = 0.025f;

        #endregion

        // The default values
        private Rect defaultTouchArea;
        private float defaultMinRotationGestureWidth;
        private float defaultMinRotationGestureMovement;
        private float defaultMinPanGestureMovement;
        private float defaultMinPinchGestureMovement;

        // Our current value
        private ScreenOrientation currentOrientation;

        private void Awake() {
            base.Awake();

            //Initialize the gestures
            rotationGesture.information.Add(ROTATION, 0f);
            rotationGesture.information.Add(DELTA_ROTATION, 0f);
            rotationGesture.information.Add(START_VECTOR, Vector2.zero);

            panGesture.information.Add(POSITION, Vector2.zero);
            panGesture.information.Add(DELTA_POSITION, Vector2.zero);

            pinchGesture.information.Add(DISTANCE, 0f);
            pinchGesture.information.Add(DELTA_DISTANCE, 0f);

            //Grab our default values first
            defaultMinRotationGestureWidth = minRotationGestureWidth;
            defaultMinRotationGestureMovement = minRotationGestureMovement;
            defaultMinPanGestureMovement = minPanGestureMovement;
            defaultMinPinchGestureMovement = minPinchGestureMovement;
            defaultTouchArea = touchArea;
            //Convert these into pixel values
            touchArea = touchArea.PixelValues();

            //Set if we allow multiple touches at a time
            Input.multiTouchEnabled = multiTouchEnabled;
        }

        private void Update() {
            CheckTouches();
            //Look for gestures
            CheckRotationGesture();
            CheckPanGesture();
            CheckPinchGesture();

            //Check if the screen orientation has changed
            CheckDeviceOrientation();
        }

        /// <summary>
        /// Gets all tracked touches;
        /// </summary>
        public static List<TouchInfo> GetTouches() {
            return touches;
        }

        #region Touch Area Management

        /// <summary>
        /// Sets the area of the touch area
        /// </summary>
        /// <param name="touchArea"></param>
        public void SetTouchArea(Rect touchArea) {
            this.touchArea = touchArea.PixelValues();
        }

        /// <summary>
        /// Updates touches
        /// </summary>
        private void CheckTouches() {
            if (rotationGesture.monitoring || panGesture.monitoring || pinchGesture.monitoring) {
                //Touches that end during a gesture still release their buttons
                for (int i = 0; i < Input.touchCount; i++) {
                    if (InTouchArea(Input.touches[i].position) && (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)) {
                        EndTouch(i);
                    }
                }
                return;
            }

            //For each input touch
            for (int i = 0; i < Input.touchCount; i++) {
                //If this touch is inside the bounds
                if (InTouchArea(Input.touches[i].position)) {
                    //Update the touches
                    UpdateTouch(Input.touches[i]);

                    //Based off the input phase
                    switch (Input.touches[i].phase) {
                        case TouchPhase.Began:
                            CreateTouchInfo(Input.touches[i]);
                            BeginTouch(i);
                            break;
                        case TouchPhase.Moved:
                            MovedTouch(i);
                            break;
                        case TouchPhase.Ended:
                            EndTouch(i);
                            break;
                        case TouchPhase.Canceled:
                            EndTouch(i);
                            break;
                        //Do nothing
                        case TouchPhase.Stationary:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the device's display orientation has changed
        /// 
        /// Handles updates to the internal values
        /// </summary>
        private void CheckDeviceOrientation() {
            //If the screen orientation has changed
            if (currentOrientation != Screen.orientation) {
                //Update the current orientation
                currentOrientation = Screen.orientation;
                //Update screen values
                UpdateScreenValues();
            }
        }

        /// <summary>
        /// Updates the internals values to match the current display orientation
        /// </summary>
        private void UpdateScreenValues() {
            minRotationGestureWidth = defaultMinRotationGestureWidth * Screen.width;
            minRotationGestureMovement = defaultMinRotationGestureMovement * Screen.width;
            minPanGestureMovement = defaultMinPanGestureMovement * Screen.width;
            minPinchGestureMovement = defaultMinPinchGestureMovement * Screen.width;
            touchArea = defaultTouchArea.PixelValues();
        }

        #endregion

        #region Gestures

        /// <summary>
        /// Checks if the rotation gesture has been peformed
        /// </summary>
        private void CheckRotationGesture() {
            //Check the rotation gesture if we have at least two touches and if they are both in the touch area, also if the two touches are greater than the minimum distance apart
            if (checkRotationGesture && (Input.touchCount >= 2 && InTouchArea(Input.touches[0].position) && InTouchArea(Input.touches[1].position)
                && Vector2.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position) > minRotationGestureWidth)) {

                //Find the angle of the input from touch 0 - 1 to touch 2 - 1
                Vector3 vector = Input.GetTouch(1).position - Input.GetTouch(0).position;

                //Get the start vector direction
                rotationGesture.information[START_VECTOR] = touches[1].startPosition - touches[0].startPosition;

                //Get the angle in degrees between the two vectors
                float angle = Vector2.Angle((Vector2)rotationGesture.information[START_VECTOR], vector);
                //Get the direction the angle came in
                bool cw = Vector3.Cross((Vector2)rotationGesture.information[START_VECTOR], vector).z > 0;

                //If the gesture is moved counter clockwise
                if (!cw) {
                    //Invert the movement, i.e. 25 counterclockwise becomes 335 clockwise
                    angle = 360f - angle;
                }

                //Calculate how much the angle changed if we were already monitoring it
                float deltaAngle = rotationGesture.monitoring ? Mathf.DeltaAngle((float)rotationGesture.information[ROTATION], angle) : 0;
                //Starting to monitor the gesture
                rotationGesture.Set(touches[0], touches[1]);
                //Update the rotation and delta rotation
                rotationGesture.information[ROTATION] = angle;
                rotationGesture.information[DELTA_ROTATION] = deltaAngle;
                //If reaches the minimum gesture sensitivity
                if (deltaAngle > minRotationGestureMovement || deltaAngle < -minRotationGestureMovement) {
                    //Set the axis
                    CrossPlatformInputManager.SetAxis(rotationInputKey, deltaAngle);
                }
                else {
                    CrossPlatformInputManager.SetAxis(rotationInputKey, 0);
                }


                rotationGesture.monitoring = true;
            }
            //If the gesture conditions are not met but we are still monitoring it
            else if (rotationGesture.monitoring) {
                rotationGesture.monitoring = false;
                CrossPlatformInputManager.SetAxis(rotationInputKey, 0);
            }
        }

        /// <summary>
        /// Checks if the pan gesture has been done
        /// </summary>
        private void CheckPanGesture() {
            //If we are checking the pan gesture and there are at least two touches and they are in the touch area
            if (checkPanGesture && (Input.touchCount >= 2 && InTouchArea(Input.touches[0].position) && InTouchArea(Input.touches[1].position))) {

                //If the change in position of both fingers are close to eachother
                if((Input.touches[0].deltaPosition - Input.touches[1].deltaPosition).sqrMagnitude < Mathf.Pow(panGestureDetectionDampening * Screen.width, 2)) {
                    //If the delta position reaches a minimum movement
                    if(Input.touches[0].deltaPosition.sqrMagnitude > Mathf.Pow(minPanGestureMovement, 2)) {
                        //Monitor the pan gesture
                        panGesture.Set(touches[0], touches[1]);
                        panGesture.information[POSITION] = Input.touches[0].position;
                        panGesture.information[DELTA_POSITION] = Input.touches[0].deltaPosition;

                        //Set the axis to use the gesture
                        CrossPlatformInputManager.SetAxis(panInputKey, Input.touches[0].deltaPosition.y / Screen.width);
                        panGesture.monitoring = true;
                        return;
                    }
                }
            }
            //If we are not still meeting the pan conditions but we are monitoring it currently
            if(panGesture.monitoring) {
                panGesture.monitoring = false;
                CrossPlatformInputManager.SetAxis(panInputKey, 0);
            }
        }

        /// <summary>
        /// Checks if the pinch gesture has been done
        /// </summary>
        private void CheckPinchGesture() {
            //If we are checking the pinch gesture and there are at least two touches and they are in the touch area
            if (checkPinchGesture && (Input.touchCount >= 2 && InTouchArea(Input.touches[0].position) && InTouchArea(Input.touches[1].position))) {

                //Get the distance between the 2 points
                float distance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
                //Calculate the change in movement
                float deltaMovement = pinchGesture.monitoring ? (float)pinchGesture.information[DISTANCE] - distance : 0;
                //Start monitoring the pinch gesture
                pinchGesture.Set(touches[0], touches[1]) ;
                //Set the information
                pinchGesture.information[DISTANCE] = distance;
                pinchGesture.information[DELTA_DISTANCE] = -deltaMovement;

                //If reaches the minimum gesture movement
                if (deltaMovement > minPinchGestureMovement || deltaMovement < -minPinchGestureMovement) {
                    CrossPlatformInputManager.SetAxis(pinchInputKey, -deltaMovement / Screen.width);
                }
                else {
                    CrossPlatformInputManager.SetAxis(pinchInputKey, 0);
                }

                pinchGesture.monitoring = true;
            }
            //If we are not still meeting the pinch conditions but we are monitoring it currently
            else if (pinchGesture.monitoring) {
                pinchGesture.monitoring = false;
                CrossPlatformInputManager.SetAxis(pinchInputKey, 0);
            }
        }

        #endregion

        #region Mouse Movement

        private void ResetMouse() {
            CrossPlatformInputManager.SetButtonUp("Fire1");
        }

        #endregion

        #region Touch Data Management

        /// <summary>
        /// Checks if the touch position is within the bounds
        /// </summary>
        private bool InTouchArea(Vector2 touchPosition) {
            return touchArea.Contains(touchPosition);
        }

        /// <summary>
        /// Updates the touch data
        /// </summary>
        /// <param name="touch"></param>
        private void UpdateTouch(Touch touch) {
            //If we don't have enough elements
            if(touches.Count <= touch.fingerId) {
                //Create the info
                touches.Add(new TouchInfo(touch));
            }
            //Otherwise we should update it
            else {
                touches[touch.fingerId].Update(touch);
            }
        }

        /// <summary>
        /// Updates the touch data
        /// </summary>
        /// <param name="touch"></param>
        private void CreateTouchInfo(Touch touch) {
            //If we don't have the correct touches index
            if (touches.Count <= touch.fingerId) {
                //Create the info
                touches.Add(new TouchInfo(touch));
            }
            //Otherwise we should update it
            else {
                touches[touch.fingerId].Reset(touch);
            }
        }

        #endregion

        #region Touches
        /// <summary>
        /// A touch has been activated on the screen
        /// </summary>
        /// <param name="id"></param>
        private void BeginTouch(int id) {
            if (id == 0) {
                CrossPlatformInputManager.SetVirtualMousePositionX(Input.touches[id].position.x);
                CrossPlatformInputManager.SetVirtualMousePositionY(Input.touches[id].position.y);
            }
            if (id < CommonInput.fireKeys.Length) {
                CrossPlatformInputManager.SetButtonDown(CommonInput.fireKeys[id]);
            }
        }

        /// <summary>
        /// A touch has exited the screen
        /// </summary>
        /// <param name="id"></param>
        private void EndTouch(int id) {
            if (id < CommonInput.fireKeys.Length) {
                CrossPlatformInputManager.SetButtonUp(CommonInput.fireKeys[id]);
            }
        }

        /// <summary>
        /// A touch has moved on the screen
        /// </summary>
        /// <param name="id"></param>
        private void MovedTouch(int id) {
            if (id == 0) { // if the moved touch is the first one
                CrossPlatformInputManager.SetVirtualMousePositionX(Input.touches[id].position.x);
                CrossPlatformInputManager.SetVirtualMousePositionY(Input.touches[id].position.y);
            }
        }
        #endregion

    }
}
