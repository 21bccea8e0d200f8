using System;
using System.Collections.Generic;
using System.Threading;
using Twaddle.Interface;

namespace Twaddle.UI.CommandQueue
{
	/// <summary>
	/// The one background queue. A single worker thread runs the queued commands in turn, so only
	/// one command runs at a time, and hands each result to the caller's callbacks on that thread.
	/// </summary>
	public static class Manager
	{
		private interface IQueuedCommand
		{
			bool RequiresNetwork { get; }
			void Perform();
		}

		private class QueuedCommand<TResult, TData> : IQueuedCommand
		{
			private ICommand<TResult> fCommand;
			private TData fData;
			private SuccessDelegate<TResult, TData> fSuccess;
			private FailDelegate<TResult, TData> fFail;
			private ExceptionDelegate<TResult, TData> fException;

			public QueuedCommand(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success, FailDelegate<TResult, TData> fail, ExceptionDelegate<TResult, TData> exception)
			{
				fCommand = command;
				fData = data;
				fSuccess = success;
				fFail = fail;
				fException = exception;
			}

			public bool RequiresNetwork
			{
				get { return fCommand.RequiresNetwork; }
			}

			/// <summary>
			/// An exception from the command goes to the exception callback only; a callback that
			/// was not given is skipped.
			/// </summary>
			public void Perform()
			{
				TResult result;
				bool success;

				try
				{
					success = fCommand.Perform(out result);
				}
				catch (Exception ex)
				{
					if (fException != null)
						fException(fCommand, fData, ex);
					return;
				}

				if (success)
				{
					if (fSuccess != null)
						fSuccess(fCommand, fData, result);
				}
				else if (fFail != null)
				{
					fFail(fCommand, fData);
				}
			}
		}

		private static object fLock = new object();
		private static List<IQueuedCommand> fQueue = new List<IQueuedCommand>();
		private static bool fRunning;
		private static bool fPreventNetworkComms;

		/// <summary>
		/// Starts the worker. Commands queued before this wait for it.
		/// </summary>
		public static void Init()
		{
			lock (fLock)
			{
				fRunning = true;
			}

			Thread worker = new Thread(Run);
			worker.IsBackground = true;
			worker.Start();
		}

		/// <summary>
		/// Stops the worker once the running command returns; commands still waiting are dropped.
		/// </summary>
		public static void Finalise()
		{
			lock (fLock)
			{
				fRunning = false;
				fQueue.Clear();
				Monitor.PulseAll(fLock);
			}
		}

		/// <summary>
		/// While set, commands that require the network stay queued and the others run past them.
		/// </summary>
		public static bool PreventNetworkComms
		{
			set
			{
				lock (fLock)
				{
					fPreventNetworkComms = value;
					Monitor.PulseAll(fLock);
				}
			}
		}

		public static void Queue<TResult>(ICommand<TResult> command)
		{
			Queue<TResult, object>(command, null, null, null, null);
		}

		public static void Queue<TResult, TData>(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success)
		{
			Queue(command, data, success, null, null);
		}

		public static void Queue<TResult, TData>(ICommand<TResult> command, TData data, FailDelegate<TResult, TData> fail)
		{
			Queue(command, data, null, fail, null);
		}

		public static void Queue<TResult, TData>(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success, FailDelegate<TResult, TData> fail, ExceptionDelegate<TResult, TData> exception)
		{
			lock (fLock)
			{
				fQueue.Add(new QueuedCommand<TResult, TData>(command, data, success, fail, exception));
				Monitor.PulseAll(fLock);
			}
		}

		private static void Run()
		{
			while (true)
			{
				IQueuedCommand next = null;

				lock (fLock)
				{
					while (fRunning && (next = fQueue.Find(CanRun)) == null)
					{
						Monitor.Wait(fLock);
					}

					if (!fRunning)
						return;

					fQueue.Remove(next);
				}

				next.Perform();
			}
		}

		private static bool CanRun(IQueuedCommand command)
		{
			return !(fPreventNetworkComms && command.RequiresNetwork);
		}
	}
}
