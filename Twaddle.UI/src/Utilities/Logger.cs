/*
 * Writes log lines through Trace2, putting a prefix on debug, trace and exception output, and
 * offers a builder so the dependency resolver can create instances. Block returns a disposable
 * scope that tags each message with a new Guid and the given name. The scope writes start and
 * finish markers through the same logger, so blocks that overlap can be told apart in the output.
 */
using System;
using Twaddle.Interface;
using Twaddle.UI.MiniDI;

using OpenNETCF.Diagnostics;

namespace Twaddle.UI.Utilities
{
    public class Logger : ILogger, IDependency
    {
        private class DependencyBuilder : IDependencyBuilder<ILogger>
        {
            /// <summary>
            /// Ignores the resolver and the name and returns a new Logger on each call.
            /// </summary>
            public ILogger Build(IDependencyResolver resolver, string name)
            {
                return new Logger();
            }
        }

        private class LoggingBlock : ILoggingBlock, IDisposable
        {
            private ILogger fLogger;
            private string fName;

            public LoggingBlock(ILogger logger, string name)
            {
                // The Guid in front of the name keeps two blocks that share a name apart in the
                // log.
                fName = string.Format("{0} - {1}", Guid.NewGuid(), name);
                fLogger = logger;
                fLogger.WriteMessage("-- {0} started", fName);
            }

            public void WriteMessage(string message)
            {
                // Block messages are indented by two spaces and carry the block id, so they line
                // up under the start marker.
                fLogger.WriteMessage("  {0}: {1}", fName, message);
            }

            public void WriteMessage(string format, params object[] args)
            {
                this.WriteMessage(string.Format(format, args));
            }

            /// <summary>
            /// Only Dispose writes the finish marker; a block that is never disposed leaves its
            /// start line unmatched.
            /// </summary>
            public void Dispose()
            {
                fLogger.WriteMessage("== {0} finished", fName);
            }
        }

        public static IDependencyBuilder<ILogger> Builder
        {
            get { return new DependencyBuilder();}
        }

        public ILoggingBlock Block(string name)
        {
            return new LoggingBlock(this, name);
        }

        public void WriteMessage(string message)
        {
            Trace2.WriteLine(message);
        }

        public void WriteMessage(string format, params object[] args)
        {
            this.WriteMessage(string.Format(format, args));
        }

        public void WriteDebug(string message)
        {
            Trace2.WriteLine("DEBUG: " + message);
        }

        public void WriteDebug(string format, params object[] args)
        {
            this.WriteDebug(string.Format(format, args));
        }

        public void WriteTrace(string message)
        {
            Trace2.WriteLine("TRACE: " + message);
        }

        public void WriteTrace(string format, params object[] args)
        {
            this.WriteTrace(string.Format(format, args));
        }

        public void WriteException(Exception ex)
        {
            Trace2.WriteLine("EXCEPTION: " + ex.ToString());
        }

        public void WriteException(Exception ex, string message)
        {
            Trace2.WriteLine("EXCEPTION: " + message);
            Trace2.WriteLine(ex.ToString());
        }

        public void WriteException(Exception ex, string message, params object[] args)
        {
            // The message is used as a format string, so literal braces in it must be doubled or
            // string.Format throws.
            Trace2.WriteLine("EXCEPTION: " + string.Format(message, args));
            Trace2.WriteLine(ex.ToString());
        }
    }
}
