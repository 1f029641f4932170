/*
 * Drives Program.Main and TechnicianToolkitSubAgent with console input, output and error swapped
 * for in-memory readers and writers. The tests then check the printed dynamic values, the logged
 * lines and the machine-wide mutex. Each test's constructor feeds one event line to standard
 * input. Dispose puts the real console streams back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Torritix.SupportAssist.Client.Agent.TechnicianToolkit.Tests
{
    /// <summary>
    /// Console and the named mutex belong to the whole process, so every test that uses them is in
    /// this one class, whose tests run one after another. The framework stand-in raises each line of
    /// standard input as an event, so each start is closed by the DisposeTechnicianToolkit line.
    /// </summary>
    public class TechnicianToolkitSubAgentTests : IDisposable
    {
        /// <summary>
        /// The full-argument tests use this parent value and expect the SRE log line, which is
        /// absent with parent=other.
        /// </summary>
        private const string SreParent = "parent={4a0dca54-586c-45c2-b6d0-aa62b3623471}";

        /// <summary>
        /// Adds the Global\ prefix as SystemUtility.IsFirstInstance does, so that the test's Mutex
        /// calls address the same machine-wide name.
        /// </summary>
        private static readonly string MutexName = @"Global\" + typeof(Program).Assembly.GetCustomAttribute<GuidAttribute>().Value;

        /// <summary>
        /// xUnit makes a new instance for each test, so these capture the real streams before the
        /// constructor replaces them.
        /// </summary>
        private readonly TextReader _in = Console.In;
        private readonly TextWriter _out = Console.Out;
        private readonly TextWriter _error = Console.Error;
        private readonly StringWriter _printed = new StringWriter();
        private readonly StringWriter _logged = new StringWriter();

        public TechnicianToolkitSubAgentTests()
        {
            // The agent thread reads this single line as the dispose event, and the input then
            // ends, which stops its read loop.
            Console.SetIn(new StringReader("DisposeTechnicianToolkit\n"));
            Console.SetOut(_printed);
            Console.SetError(_logged);
        }

        public void Dispose()
        {
            Console.SetIn(_in);
            Console.SetOut(_out);
            Console.SetError(_error);
        }

        [Fact]
        public async Task StartStoresTaskIdWaitsAndClosesOnDisposeEvent()
        {
            // The timeout turns a Main that never returns into a failure instead of a hung run.
            await Task.Run(() => Program.Main(new[] { "ttk", "silent=true", "id=42", SreParent })).WaitAsync(TimeSpan.FromSeconds(10));

            string printed = _printed.ToString();
            Assert.Contains("TTKArgs = ttk_42", printed);
            Assert.Contains("SupportAssist Support Assist sub agent started", printed);
            int waiting = printed.IndexOf("Waiting Signal to exit for Support Assist sub agent.");
            Assert.True(waiting >= 0);
            // The exit line must come after the waiting line, not merely be present.
            Assert.True(printed.IndexOf("exiting Support Assist sub agent. signal status:True") > waiting);
            Assert.Contains("SupportAssist application is executed from SRE with silent parameter as: true", _logged.ToString());
            // The mutex can no longer be opened, so it was released and disposed once the run
            // ended.
            Assert.False(Mutex.TryOpenExisting(MutexName, out _));
        }

        [Fact]
        public void WrongArgumentCountStartsNothing()
        {
            Program.Main(new[] { "ttk", "silent=true", "id=42" });
            Program.Main(new[] { "ttk", "silent=true", "id=42", SreParent, "extra" });

            // Splitting gives one more part than there are matches, so two logged messages give
            // three parts.
            Assert.Equal(2, _logged.ToString().Split("An arguments is missing in technician toolkit.").Length - 1);
            Assert.Equal("", _printed.ToString());
        }

        [Fact]
        public void SecondInstanceIsRefused()
        {
            // Holding the mutex here makes Main find it already created and refuse to start.
            using (Mutex firstInstance = new Mutex(true, MutexName, out bool created))
            {
                Assert.True(created);
                Program.Main(new[] { "ttk", "silent=true", "id=42", SreParent });
                firstInstance.ReleaseMutex();
            }

            Assert.Contains("An arguments is missing in technician toolkit.", _logged.ToString());
            Assert.Equal("", _printed.ToString());
        }

        [Fact]
        public async Task StartAgentBlocksUntilSignalledOrDisposed()
        {
            // The empty reader makes the agent thread raise no events, so StartAgent can end only
            // by signal or dispose.
            Console.SetIn(TextReader.Null);
            string[] args = { "ttk", "silent=false", "id=7", "parent=other" };

            TechnicianToolkitSubAgent signalled = new TechnicianToolkitSubAgent();
            signalled.LoadArguments(args);
            Task running = Task.Run(signalled.StartAgent);
            // The delay winning shows that StartAgent is still blocked after 300 ms.
            Assert.NotSame(running, await Task.WhenAny(running, Task.Delay(300)));
            await signalled.SignalAgentToCloseAsync();
            await running.WaitAsync(TimeSpan.FromSeconds(5));

            TechnicianToolkitSubAgent disposed = new TechnicianToolkitSubAgent();
            disposed.LoadArguments(args);
            running = Task.Run(disposed.StartAgent);
            Assert.NotSame(running, await Task.WhenAny(running, Task.Delay(300)));
            disposed.DisposeAgent();
            await running.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Contains("TTKArgs = ttk_7", _printed.ToString());
            Assert.DoesNotContain("executed from SRE", _logged.ToString());
        }
    }
}
