namespace Zenrovan
{
    /// <summary>
    /// How an object is parented to a target: not at all, as its child, as its sibling, or as a child of its root
    /// </summary>
    public enum ParentSetting
    {
        NONE,
        CHILD,
        SIBLING,
        ROOT_CHILD
    }
}
