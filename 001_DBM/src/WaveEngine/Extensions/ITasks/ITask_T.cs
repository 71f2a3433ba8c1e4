namespace WaveEngine.Extensions.ITasks
{
    /// <summary>
    /// A task that also exposes a typed Result value.
    /// </summary>
    public interface ITask<T> : ITask
    {
        T Result { get; }
    }
}
