namespace Torritix.SupportAssist.Client.AgentContracts
{
    /// <summary>
    /// Wraps the calls on the framework agent
    /// </summary>
    public class AgentWrapper : IAgentWrapper
    {
        /// <summary>
        /// Method that tells whether the agent thread has started
        /// </summary>
        /// <param name="agent">Framework agent</param>
        /// <returns></returns>
        public bool IsStarted(Torritix.Client.Framework.Agent.Agent agent)
        {
            return agent.IsStarted;
        }
    }
}
