// Stand-in for the Torritix client framework, the maker's agent host, which can't be had here.
using System;

namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// Arguments of an event that the framework raises
    /// </summary>
    public class EventManagerArgs : EventArgs
    {
    }
}
