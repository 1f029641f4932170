using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.Logger;
using Torritix.UnifiedAgent.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using SARegistry = Torritix.SupportAssist.Client.ServiceRegistry;

namespace Torritix.SupportAssist.Client.Agent.TechnicianToolkit
{
    /// <summary>
    /// Sub agent for handling technician toolkit events 
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class TechnicianToolkitSubAgent : ITechnicianToolkitSubAgent
    {
       
        /// <summary>
        /// Product Name
        /// </summary>
        private const string ProductName = "SupportAssistTechnicianToolKitSubAgent";

        /// <summary>
        /// Service Name
        /// </summary>
        private const string ServiceName = "SupportAssistTechnicianToolKitSubAgent";

        #region AgentDetails

        private static readonly Guid UniqueAgentGuid = new("{7F007FF3-DD97-4648-9BE9-C2D82D2B84CE}");

        private static readonly Guid UserProcessMutexGuid = new("{f9a237f5-09ad-47f8-9145-f07e7d4caa10}");
        #endregion AgentDetails

        private AutoResetEvent _supportAssistAutoResetEvent = new AutoResetEvent(false);

        private Torritix.Client.Framework.Agent.Agent _agent { get; set; }

        /// <summary>
        /// Held while the agent is stopped, disposed and cleared, which StartAgent and DisposeAgent
        /// can do on two threads at once
        /// </summary>
        private readonly object _agentLock = new object();

        private static readonly ILogger logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets or sets agent wrapper object
        /// </summary>
        private IAgentWrapper _agentWrapper { get; set; }

        #region DCF Agent/Plugins

        /// <summary>
        /// Technician Toolkit sub agent constructor
        /// </summary>
        public TechnicianToolkitSubAgent()
        {
            // The framework agent is built from the config and exists before the constructor
            // returns, so LoadArguments can store values on it before the thread starts.
            _agent = new Torritix.Client.Framework.Agent.Agent(GetTechnicianToolkitSubAgentConfig());

            if (_agentWrapper == null)
            {
                _agentWrapper = new AgentWrapper();
            }

            // The framework can ask this agent to shut down through this event; the handler only
            // signals, and StartAgent does the actual teardown.
            _agent.RegisterForEvent("DisposeTechnicianToolkit", DisposeTechnicianToolkit);
        }

        /// <summary>
        /// Method to start the Unified Core Agent thread
        /// </summary>
        public void StartAgent()
        {
            // StartThread returns before the agent reports started, so the loop below polls
            // IsStarted and yields the processor between checks instead of waiting on a handle.
            _agent.StartThread();
            logger.Info($"Support Assist agent started with thread id: {Thread.CurrentThread.ManagedThreadId}");

            // Can yield control since thread isn't started immediately,
            while (!_agentWrapper.IsStarted(_agent))
            {
                Thread.Yield();
            }
            logger.Info("Support Assist sub agent started");

            logger.Info("Waiting Signal to exit Support Assist sub agent.");
            Console.WriteLine("SupportAssist Support Assist sub agent started");
            Console.WriteLine("Waiting Signal to exit for Support Assist sub agent.");

            // Blocks the calling thread (Main) until SignalAgentToCloseAsync sets the event; the
            // wait has no timeout, so without a signal the process never exits.
            bool signalStatus = _supportAssistAutoResetEvent.WaitOne();

            Console.WriteLine($"exiting Support Assist sub agent. signal status:{signalStatus}");
            logger.Info($"exiting Support Assist sub agent. signal status:{signalStatus}");

            // Set to null after disposal so a late SignalAgentToCloseAsync skips Set through the
            // null check instead of touching a disposed handle.
            _supportAssistAutoResetEvent.Dispose();
            _supportAssistAutoResetEvent = null;

            // DisposeAgent may already have stopped the agent and cleared it, so it is only
            // stopped here when still present.
            lock (_agentLock)
            {
                if (_agent != null)
                {
                    _agent.StopThread();
                    _agent.Dispose();
                }
                _agent = null;
            }
        }
        #endregion


        /// <summary>
        /// Set runs on a pool thread so callers, including event handlers, return at once; the task
        /// is not awaited anywhere in this class.
        /// </summary>
        public Task SignalAgentToCloseAsync()
        {
            return Task.Run(() =>
            {
                _supportAssistAutoResetEvent?.Set();
            });
        }

        /// <summary>
        /// Method to dispose the sub agent
        /// </summary>
        public void DisposeAgent()
        {
            // Signalling first lets the wait in StartAgent end, while this thread stops and
            // disposes the agent itself.
            SignalAgentToCloseAsync();
            lock (_agentLock)
            {
                _agent?.StopThread();
                _agent?.Dispose();
                _agent = null;
            }
        }

        /// <summary>
        /// Get TechnicianToolkit Agent Config
        /// </summary>
        /// <returns></returns>
        private static UnifiedAgentConfig GetTechnicianToolkitSubAgentConfig()
        {
            return new UnifiedAgentConfig(
                UniqueAgentGuid,
                UserProcessMutexGuid)
            {
                ProductName = ProductName,
                ProductVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion,
                ServiceName = ServiceName,
                PluginWildcards = new[] { "Torritix.Client.Framework.Plugin.*dll", "Torritix.SupportAssist.Client.Plugin.TechnicianToolkit.dll" },
                AllowUnelevatedExecution = true,
                PluginsToPublish = new List<Guid>() { new Guid("{c1460129-1a6a-42c8-bf25-ec431efe0a47}") },
                LogPrefixName = "TechnicianToolkit",
                ValidCertificateHashes = SARegistry.PluginsInformation.CertificateHash,
            };
        }

        /// <summary>
        /// Method that loads the command line argument received from TTK UI.
        /// </summary>
        /// <param name="args"></param>
        public void LoadArguments(string[] args)
        {
            // Each argument is read as the text after its first '='; with no '=' IndexOf gives -1,
            // so the whole argument is kept. args[0] is never read, and fewer than four arguments
            // throw.
            string silentParameter = args[1].Substring(args[1].IndexOf('=') + 1);
            // The task id gets a "ttk_" prefix, so an argument "id=42" is stored as "ttk_42".
            string taskId = "ttk_" + args[2].Substring(args[2].IndexOf('=') + 1);
            string parentProcessName = args[3].Substring(args[3].IndexOf('=') + 1);

            // Only a fixed parent value changes behaviour, and only to add a log line; the task id
            // is stored either way.
            if (!string.IsNullOrEmpty(parentProcessName) && parentProcessName.Equals("{4a0dca54-586c-45c2-b6d0-aa62b3623471}"))
            {
                logger.Info("SupportAssist application is executed from SRE with silent parameter as: " + silentParameter);
            }
            _agent.DynamicValueSet("TTKArgs", taskId);
        }

        /// <summary>
        /// Method to handle DisposeTechnicianToolkit event.
        /// </summary>
        ///<param name="sender">object detail of the the trigerring component.</param>
        /// <param name="e">Event arguments for the event manager.</param>
        private void DisposeTechnicianToolkit(object sender, EventManagerArgs e)
        {
            logger.Info("Technician tool kit agent disposed");
            SignalAgentToCloseAsync();
        }

    }
}
