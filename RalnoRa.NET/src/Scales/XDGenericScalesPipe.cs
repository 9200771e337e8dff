/*
 * Talks to a local named-pipe server only while a process named RalnoRa.GenericScales runs: one
 * request line out and one reply line back, or a QUIT line to stop it. Each call opens its own
 * connection, blocks until done, and logs exceptions instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

using RalnoRa.Utils;

namespace RalnoRa.Scales
{
	public class XDGenericScalesPipe
	{
		private const string _pipeName = "XDGenericScalesService";

		public string SendMessage(string message)
		{
			string response = "";
			// With no such process, returns the empty string without touching the pipe.
			if (Process.GetProcessesByName("RalnoRa.GenericScales").Length == 0)
			{
				return response;
			}

			Task.Run(async () => {
				try
				{
					using (var pipeClient = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut))
					{
						await pipeClient.ConnectAsync();

						using (var reader = new StreamReader(pipeClient))
						using (var writer = new StreamWriter(pipeClient))
						{
							writer.AutoFlush = true;
							await writer.WriteLineAsync(message);
							// A closed stream yields null; an exception leaves the empty string.
							response = await reader.ReadLineAsync();
						}
					}
				}
				catch (Exception e)
				{
					Log.Write($"Generic Scales: {e.Message}");
				}
			}).Wait();

			return response;
		}

		public void TurnOffServer()
		{
			if (Process.GetProcessesByName("RalnoRa.GenericScales").Length == 0)
			{
				return;
			}

			Task.Run(async () => {
				try
				{
					using (var pipeClient = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut))
					{
						await pipeClient.ConnectAsync();

						using (var writer = new StreamWriter(pipeClient))
						{
							writer.AutoFlush = true;
							// No reply is awaited before the connection closes.
							await writer.WriteLineAsync("QUIT");
						}
					}
				}
				catch (Exception e)
				{
					Log.Write($"Generic Scales: {e.Message}");
				}
			}).Wait();
		}
	}
}
