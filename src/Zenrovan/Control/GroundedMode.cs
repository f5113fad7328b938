namespace Zenrovan.Control
{
    /// <summary>
    /// When a control may act: always, only when grounded, or only when not grounded
    /// </summary>
    public enum GroundedMode
    {
        ALWAYS,
        GROUNDED,
        NOT_GROUNDED
    }
}
