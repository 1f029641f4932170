using Torritix.SupportAssist.Client.Utilities;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Torritix.SupportAssist.Client.Logger;
using System.Runtime.Versioning;

namespace Torritix.SupportAssist.Client.Agent.TechnicianToolkit
{
    /// <summary>
    /// Torritix SupportAssist sub agent for technician toolkit sub agent
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class Program
    {
        /// <summary>
        /// TTK (Technician ToolkitSub Agent) agent object.
        /// </summary>
        private static ITechnicianToolkitSubAgent _technicianToolkitAgent { get; set; }
        /// <summary>
        /// Logger field for logging the information in logs
        /// </summary>
        private static ILogger Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Application entry point
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            // The whole run sits in one try so any failure is logged and the finally still
            // releases the single-instance mutex, even when IsFirstInstance was never reached.
            try
            {
                // Check that no other instance of the process is already running
                if (args != null && args.Length != 0 && args.Length == 4
                    && SystemUtility.IsFirstInstance(((GuidAttribute)Assembly.GetExecutingAssembly()
                    .GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value))
                {
                    // Arguments must be loaded before the agent starts, because StartAgent blocks
                    // until a close signal and never returns to load them later.
                    InitializeAgent(args);
                    StartAgentService();
                }
                else
                {
                    // Reached both for a wrong argument count and when another instance already
                    // holds the mutex; the message does not tell them apart.
                    Logger.Info("An arguments is missing in technician toolkit.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"An internal error occurred in the TTK data: {ex.Message}");
            }
            finally
            {
                // Release SingleInstance Mutex object
                SystemUtility.ReleaseMutex();
            }
        }

        /// <summary>
        /// Creates the sub agent at most once; a later call reuses the existing one and only
        /// reloads the arguments.
        /// </summary>
        private static void InitializeAgent(string[] args)
        {
            if (_technicianToolkitAgent == null)
            {
                _technicianToolkitAgent = new TechnicianToolkitSubAgent();
            }
            _technicianToolkitAgent.LoadArguments(args);
        }

        /// <summary>
        /// Start *Technician toolkit* sub agent
        /// </summary>
        private static void StartAgentService()
        {
            try
            {
                // Subscribed before StartAgent because StartAgent blocks; an unhandled exception
                // then disposes the agent, which also signals the blocked wait to return.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                _technicianToolkitAgent.StartAgent();
            }
            catch (Exception ex)
            {
                Logger.Error($"Error occurred while running Support Assist Sub Agent process. {ex.Message}");
            }
        }

        /// <summary>
        /// Method to trigger on an unhandled exception
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Unhandled exception event arguments</param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Close Technician Toolkit Agent.
            if (_technicianToolkitAgent != null)
            {
                _technicianToolkitAgent.DisposeAgent();
            }
            // Cleared so a second unhandled-exception callback skips disposal instead of disposing
            // twice.
            _technicianToolkitAgent = null;
            Logger.Error("SupportAssist sub agent exited");
        }
    }
}
