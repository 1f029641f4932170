// Stand-in for the Torritix client framework, the maker's agent host, which loads and runs the
// plugins and can't be had here. No plugin is loaded: each line read on standard input is raised
// as the framework event of that name, and each dynamic value is written to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.UnifiedAgent.Common;

namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// Framework agent whose thread raises the events
    /// </summary>
    public class Agent : IDisposable
    {
        private readonly UnifiedAgentConfig _config;

        private readonly ConcurrentDictionary<string, EventHandler<EventManagerArgs>> _eventHandlers = new();

        private readonly Dictionary<string, object> _dynamicValues = new();

        private volatile bool _started;

        private volatile bool _stopped;

        public Agent(UnifiedAgentConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Whether the agent thread has started and not been stopped
        /// </summary>
        public bool IsStarted => _started;

        /// <summary>
        /// Keeps the handler of the event of that name
        /// </summary>
        public void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> handler)
        {
            _eventHandlers[eventName] = handler;
        }

        /// <summary>
        /// Keeps a value under its name for the plugins
        /// </summary>
        public void DynamicValueSet(string name, object value)
        {
            _dynamicValues[name] = value;
            Console.WriteLine($"{name} = {value}");
        }

        /// <summary>
        /// Starts the agent thread, which marks the agent started and then raises events
        /// </summary>
        public void StartThread()
        {
            _stopped = false;
            new Thread(RaiseEvents) { IsBackground = true, Name = _config.ProductName }.Start();
        }

        /// <summary>
        /// Raises each line of standard input as the event of that name, until stopped or the input ends
        /// </summary>
        private void RaiseEvents()
        {
            _started = !_stopped;
            string line;
            while (!_stopped && (line = Console.In.ReadLine()) != null)
            {
                if (!_stopped && _eventHandlers.TryGetValue(line.Trim(), out EventHandler<EventManagerArgs> handler))
                {
                    handler(this, new EventManagerArgs());
                }
            }
        }

        /// <summary>
        /// Stops the agent thread
        /// </summary>
        public void StopThread()
        {
            _stopped = true;
            _started = false;
        }

        public void Dispose()
        {
            StopThread();
            _eventHandlers.Clear();
        }
    }
}
