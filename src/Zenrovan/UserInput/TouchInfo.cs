using UnityEngine;

namespace Zenrovan.UserInput {
    public class TouchInfo {

        public TouchInfo(Touch touch) {
            startTime = Time.time;
            startPosition = touch.position;
            this.touch = touch;
        }

        // The time the touch was created
        public float startTime { get; private set; }
        // The initial position of the touch
        public Vector2 startPosition { get; private set; }
        // The adjusted delta since the last touch update
        public Vector2 adjustedDeltaPosition { get; private set; }
        // The actual touch
        public Touch touch { get; set; }
        // The touch lifetime
        public float lifeTime {
            get { return Time.time - startTime; }
        }

        // Updates the touch 
        public void Update(Touch touch) {
            this.touch = touch;
            adjustedDeltaPosition = touch.deltaTime > 0 ? touch.deltaPosition * Time.deltaTime / touch.deltaTime : touch.deltaPosition;
        }

        // Resets the touch
        public void Reset(Touch touch) {
            startTime = Time.time;
            startPosition = touch.position;
            this.touch = touch;
        }

        // Calculates the distance this point is from our touch
        public float DistanceFromStartToPoint(Vector2 point) {
            return Vector2.Distance(startPosition, point);
        }
    }
}
