namespace Torritix.SupportAssist.Client.AgentContracts
{
    /// <summary>
    /// Interface to wraps the calls on the framework agent
    /// </summary>
    public interface IAgentWrapper
    {
        /// <summary>
        /// Method that tells whether the agent thread has started
        /// </summary>
        /// <param name="agent">Framework agent</param>
        /// <returns></returns>
        bool IsStarted(Torritix.Client.Framework.Agent.Agent agent);
    }
}
