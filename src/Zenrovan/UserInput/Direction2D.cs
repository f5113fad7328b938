namespace Zenrovan.UserInput {

    /// <summary>
    /// A direction on the screen
    /// </summary>
    public enum Direction2D {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }
}
