/*
 * Downloads every link given on the command line into one folder, after the licence key. The key
 * is entered first, and a SecurityException on the first read of RaptorCore ends the run. The
 * core's events are routed to the main table and the console, and the saved list is loaded. The
 * new downloads are then queued, and the program polls the table until nothing is left running. It
 * closes RaptorCore and saves the settings last.
 */
using System;
using System.Security;
using System.Threading;
using Raptor;
using Raptor.Core;
using Raptor.Settings;
using Raptor.Shared;

namespace Raptor.Examples
{
    /// <summary>
    /// Does the host application's part: downloads the links it is given, one after the other,
    /// through RaptorCore's list and engine.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A key, a folder and at least one link are needed; otherwise the program exits with
            // code 2.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: Download.exe <licence key> <folder> <link> [<link>...]");
                return 2;
            }

            SecurityCheck.EnterKey(args[0]);
            LanguageManager languages;
            try
            {
                // A SecurityException here is treated as a refused key and gives exit code 1.
                languages = RaptorCore.LanguageManager;
            }
            catch (SecurityException)
            {
                Console.Error.WriteLine("The licence key was refused.");
                return 1;
            }

            languages.SelectItem(languages.Name);
            DownCore core = RaptorCore.DownCore;
            Table table = RaptorCore.MainTable;
            // Handlers are attached before Initialize and LoadItems, so any events those calls
            // raise already reach the table and console.
            core.DownloadCompleted += table.OnDownloadCompleted;
            core.DownloadError += table.OnDownloadError;
            core.DownloadProgressChanged += table.OnDownloadProgressChanged;
            core.StatusBarMessage += OnStatusBarMessage;
            table.UpdateTable += OnUpdateTable;
            core.Initialize();
            table.LoadItems();

            // Each argument after the first two becomes one download; five arguments give three.
            DownloadInfo[] downloads = new DownloadInfo[args.Length - 2];
            for (int i = 0; i < downloads.Length; i++)
            {
                string link = args[i + 2];
                // The plugin is chosen from the link and names the file that will be saved.
                IDLPlugin plugin = RaptorCore.DLPluginManager.Load(RaptorCore.DLPluginManager.GetFileNameByLink(link));
                downloads[i] = new DownloadInfo();
                downloads[i].Link = link;
                downloads[i].Folder = args[1];
                downloads[i].FileName = plugin.GetFileName(new Uri(link));
            }

            // A false result only prints a notice; the program still waits for the rest.
            if (!table.AddDownloads(downloads, true, false))
            {
                Console.WriteLine("A link already listed was not added again.");
            }

            while (IsBusy(table))
            {
                // The table is checked every 200 ms.
                Thread.Sleep(200);
            }

            RaptorCore.Exit();
            RaptorSettings.SaveToSource();
            return 0;
        }

        private static bool IsBusy(Table table)
        {
            TableRowsCollection rows = table.Items;
            // An empty table counts as idle, so the wait loop ends at once.
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Status == TableRowState.Downloading || rows[i].Status == TableRowState.Waiting)
                {
                    return true;
                }
            }

            return false;
        }

        private static void OnStatusBarMessage(object sender, StatusBarMessageEventArgs e)
        {
            Console.WriteLine(e.Text);
        }

        private static void OnUpdateTable(object sender, UpdateTableEventArgs e)
        {
            // Null event arguments are ignored.
            if (e == null)
            {
                return;
            }

            foreach (TableItem item in e.GetItems())
            {
                Console.WriteLine(string.Join(" | ", item.GetRow()));
            }
        }
    }
}
