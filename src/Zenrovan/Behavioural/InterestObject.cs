namespace Zenrovan.Behavioural
{
    /// <summary>
    /// A detected identity and the value of the interest it matched
    /// </summary>
    public struct InterestObject
    {
        public IIdentity identity;
        public int value;
    }
}
