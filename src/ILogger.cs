namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Interface to write the log messages of one type
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Method to log an information message
        /// </summary>
        /// <param name="message">Message to log</param>
        void Info(string message);

        /// <summary>
        /// Method to log an error message
        /// </summary>
        /// <param name="message">Message to log</param>
        void Error(string message);
    }
}
