namespace Zenrovan.Timing
{
    /// <summary>
    /// A timer that can be started, paused, stopped and restarted
    /// </summary>
    public interface ITimer
    {
        bool Active { get; set; }

        float Value { get; }

        void StartTimer();

        void PauseTimer();

        void StopTimer();

        void Restart();
    }
}
