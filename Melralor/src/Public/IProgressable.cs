namespace Melralor.Public
{
    /// <summary>
    /// Receives the progress of a long operation, such as a download read in chunks.
    /// </summary>
    public interface IProgressable
    {
        bool OperationCompleted { get; set; }

        /// <summary>
        /// From 0 to 100.
        /// </summary>
        double OperationProgressPerc { get; set; }
    }

    /// <summary>
    /// Handed to a long operation so that it can be asked to stop.
    /// </summary>
    public interface IStopable
    {
    }
}
