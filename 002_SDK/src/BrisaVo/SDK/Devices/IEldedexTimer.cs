namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// A resettable timer that reports milliseconds.
    /// </summary>
    internal interface IEldedexTimer
    {
        void Reset();
        void Start();
        void Stop();
        long ElapsedMilliseconds { get; }
    }
}
