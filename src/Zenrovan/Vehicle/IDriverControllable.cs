namespace Zenrovan.Vehicle
{
    /// <summary>
    /// A vehicle that a driver can steer, accelerate and brake
    /// </summary>
    public interface IDriverControllable
    {
        void Accelerate(float input);
        void Brake(float input);
        void Steer(float input);
    }
}
