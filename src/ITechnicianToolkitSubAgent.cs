namespace Torritix.SupportAssist.Client.Agent.TechnicianToolkit
{
    /// <summary>
    /// Interface to wraps TechnicianToolkitSubAgent
    /// </summary>
    public interface ITechnicianToolkitSubAgent
    {
        /// <summary>
        /// Method to start the Unified Core Agent thread
        /// </summary>
        void StartAgent();

        /// <summary>
        /// Method to close/exit the SubAgent
        /// </summary>
        System.Threading.Tasks.Task SignalAgentToCloseAsync();

        /// <summary>
        /// Method to dispose the SubAgent
        /// </summary>
        void DisposeAgent();

        /// <summary>
        /// Method that loads the command line argument received from TTK UI.
        /// </summary>
        /// <param name="args"></param>
        void LoadArguments(string[] args);
    }
}
