/*
 * Appends each Unity log message received after Start to a text file in the persistent data
 * folder, adding the stack trace only for errors and exceptions.
 */
using System.IO;
using UnityEngine;

namespace TheAbyssExample
{
	///Writes Unity log messages to a file (since Unity writes to player.log by default)
	public class FileLog : MonoBehaviour
	{
		string FilePath;
		public FileLog()
		{
		}

		private void Start()
		{
			FilePath = UnityEngine.Application.persistentDataPath + $"/logFilesUnity.txt";
			UnityEngine.Application.logMessageReceived += LogCallback;
		}
		void LogCallback(string condition, string stacktrace, LogType type)
		{
			try
			{
				// The file is opened in append mode for each message, so earlier lines are kept;
				// any write exception is caught and dropped.
				using (StreamWriter writer = new StreamWriter(FilePath, true))
				{
					string stackLog = type == LogType.Exception || type == LogType.Error ? $"{stacktrace}" : string.Empty;
					writer.WriteLine($"[{type}] {condition} {stackLog}");
				}
			}
			catch (System.Exception) { }
		}
	}
}
