/*
 * Downloads each listed file from a base URL into a ".tmp" copy and replaces the local file only
 * when that transfer succeeds. Main runs the update after a short pause and reports the overall
 * outcome. The completion callback and the polling loop share two static flags, which are reset
 * before each download.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;

namespace AppDownloader
{
	internal class Program
	{
		private static void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Cancelled || e.Error != null)
			{
				Console.WriteLine("Impossibile scaricare il file.");
				downloadFailed = true;
			}
			// Set even on failure so the waiting loop ends; the failure flag is already set by
			// then.
			downloadCompleted = true;
		}

		private static bool UpdateApplication()
		{
			bool success = true;
			Console.WriteLine("Procedo con il download della nuova versione dell'updater." + Environment.NewLine);
			for (int i = 0; i < APP_FILE_LIST.Length; i++)
			{
				downloadCompleted = false;
				downloadFailed = false;
				Console.WriteLine("Scarico il file: " + APP_FILE_LIST[i]);
				int spinnerIndex = 0;
				WebClient client = new WebClient();
				Uri address = new Uri(BASE_URL + APP_FILE_LIST[i]);
				client.DownloadFileCompleted += DownloadFileCompletedCallback;
				client.DownloadFileAsync(address, APP_FILE_LIST[i] + ".tmp");
				// Polls every 200 ms while drawing a four-frame spinner; spinnerIndex 5 shows "|"
				// because 5 % 4 = 1.
				while (!downloadCompleted)
				{
					string[] spinner = new string[] { "\\", "|", "/", "|" };
					Console.Write(spinner[spinnerIndex % spinner.Length] + "\r");
					spinnerIndex++;
					Thread.Sleep(200);
				}
				client.Dispose();
				if (downloadFailed)
				{
					// One failed file makes the whole result false, but later files are still
					// attempted.
					File.Delete(APP_FILE_LIST[i] + ".tmp");
					success = false;
				}
				else
				{
					// Passing true overwrites an existing file with that name.
					File.Move(APP_FILE_LIST[i] + ".tmp", APP_FILE_LIST[i], true);
				}
			}
			return success;
		}

		[STAThread]
		private static void Main(string[] args)
		{
			Thread.Sleep(1000);
			if (!UpdateApplication())
			{
				Console.WriteLine("Uno o più files non sono stati caricati correttamente, si prega di ritentare l'operazione in un secondo momento.");
			}
			else
			{
				Console.WriteLine("Aggiornamento effettuato con successo.");
			}
			Thread.Sleep(2000);
		}

		private static string BASE_URL = "http://downloads.example/patches/";

		private static string[] APP_FILE_LIST = new string[]
		{
			"FLUpdater.exe",
		};

		private static bool downloadCompleted = false;

		private static volatile bool downloadFailed = false;
	}
}
