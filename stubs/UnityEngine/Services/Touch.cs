// Stand-in for Unity's Touch struct, TouchPhase, TouchType and DeviceOrientation (Unity's engine is not available here).
namespace UnityEngine
{
    /// <summary>The stage of a finger's touch (Unity's values).</summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    /// <summary>What made a touch (Unity's values).</summary>
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    /// <summary>The physical orientation of the device (Unity's values).</summary>
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    /// <summary>One finger on the screen, as Input.touches reports it; every property is settable, as in Unity.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }
}
