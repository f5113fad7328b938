namespace Zenrovan.UserInput {

    /// <summary>
    /// The pointer event a filter lets through
    /// </summary>
    public enum PointerEvent {
        POINTER_DOWN,
        POINTER_UP
    }
}
