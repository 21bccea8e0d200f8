/*
 * Starts a Python stub server as a child process on a loopback port picked by probing, and reads
 * its standard output until it names the certificate file it wrote. It then points every web
 * request of the process at the server as proxy, and accepts only a server certificate with that
 * file's hash. Dispose ends the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace Twaddle.Tests.Support
{
	/// <summary>
	/// Runs stubs/server on a free port as the proxy of every web request in this process, and
	/// trusts its certificate, as the start script does for the program.
	/// </summary>
	public sealed class StandInServer : IDisposable
	{
		private Process fProcess;

		public StandInServer()
		{
			string root = RepositoryRoot();
			// Each instance gets its own temporary directory, passed to the server through
			// STUB_SERVER_CERTS, so its certificate files are kept apart.
			string certs = Path.Combine(Path.GetTempPath(), "twaddle-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(certs);
			// Binding to port 0 lets the OS choose a free port; the listener is stopped at once so
			// the server can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			ProcessStartInfo info = new ProcessStartInfo("python3",
				string.Format("\"{0}\" {1}", Path.Combine(root, "stubs/server/server.py"), Port));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.EnvironmentVariables["STUB_SERVER_CERTS"] = certs;
			fProcess = Process.Start(info);
			// Standard error is read asynchronously and thrown away, so a full error pipe cannot
			// block the child process.
			fProcess.ErrorDataReceived += delegate { };
			fProcess.BeginErrorReadLine();

			string line;
			// Skips output lines up to the first starting with "certificate: "; if the stream ends
			// first, line is null and the Substring below throws.
			while ((line = fProcess.StandardOutput.ReadLine()) != null && !line.StartsWith("certificate: "))
			{
			}
			X509Certificate trusted = X509Certificate.CreateFromCertFile(line.Substring("certificate: ".Length));
			// This callback is process-wide: an HTTPS peer is accepted only when its certificate
			// hash equals the stub's, whatever the chain errors.
			ServicePointManager.ServerCertificateValidationCallback =
				(sender, certificate, chain, errors) => certificate.GetCertHashString() == trusted.GetCertHashString();
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
		}

		public int Port { get; private set; }

		public static string RepositoryRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the base directory to the first folder holding Twaddle.slnx; at the
			// drive root GetDirectoryName returns null and Path.Combine throws.
			while (!File.Exists(Path.Combine(dir, "Twaddle.slnx")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}

		public void Dispose()
		{
			// Kill throws on a process that has already exited, so it is called only while the
			// server still runs.
			if (!fProcess.HasExited)
			{
				fProcess.Kill();
			}
			fProcess.Dispose();
		}
	}
}
