namespace Zenrovan
{
    /// <summary>
    /// Which of the update loops a component does its work in
    /// </summary>
    public enum UpdateMethod
    {
        UPDATE,
        FIXED_UPDATE,
        LATE_UPDATE
    }
}
