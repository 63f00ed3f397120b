using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Raptor.Core;
using Raptor.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Raptor.Tests
{
    /// <summary>
    /// Base of every test: behind the licence check, on a clean Software\BranoNia\Raptor key,
    /// with the managers' folders pointed at the test's output folder.
    /// </summary>
    public abstract class RaptorTest : IDisposable
    {
        private const string RaptorKey = @"Software\BranoNia\Raptor";
        protected static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>
        /// The order matters: licence flags first, then cached statics are dropped, then the key is
        /// deleted so defaults are read, and only then the folder settings are written so the
        /// delete cannot wipe them. File.Delete does nothing when List.xml is absent.
        /// </summary>
        protected RaptorTest()
        {
            SetLicence(true, true);
            NewProcess();
            // With false, a missing key is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(RaptorKey, false);
            UseFolder("Language", "Language");
            UseFolder("Skin", "Skin");
            UseFolder("DLPlugin", "DLPlugin");
            File.Delete("List.xml");
        }

        public virtual void Dispose()
        {
            // NewProcess nulls this field in the constructor, so it is non-null only when this
            // test created a core.
            DownCore core = (DownCore)typeof(RaptorCore).GetField("_dCore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            RaptorCore.Exit();
            if (core != null)
            {
                // Let the engine's threads end before the next test cleans the registry.
                foreach (string name in new string[] { "_thrManager", "_workThread" })
                {
                    Thread thread = (Thread)typeof(DownCore).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(core);
                    if (thread != null)
                        thread.Join(5000);
                }
            }
            // Cleared again so values saved by this test do not reach the next one.
            NewProcess();
            Registry.CurrentUser.DeleteSubKeyTree(RaptorKey, false);
        }

        protected static void SetLicence(bool entered, bool unlocked)
        {
            // Sets the private flags directly, so tests need no real key.
            typeof(SecurityCheck).GetField("_entered", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, entered);
            typeof(SecurityCheck).GetField("_unlocked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, unlocked);
        }

        /// <summary> Drops the static settings and cores, as a new process starts without them. </summary>
        protected static void NewProcess()
        {
            foreach (Type type in new Type[] { typeof(RaptorSettings), typeof(RaptorCore) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    // Every non-public static is reset, so the next read starts from the registry
                    // as a fresh process would.
                    field.SetValue(null, null);
                }
            }
        }

        /// <summary> Points a manager's Folder setting, which is relative to Application.StartupPath, at a folder here. </summary>
        protected static void UseFolder(string group, string folder)
        {
            // The trailing slash makes MakeRelativeUri treat the startup path as a folder. For
            // example, startup C:\app and folder C:\app\Language give "Language". Escapes such as
            // %20 are undone before '/' becomes '\'.
            Uri startup = new Uri(Application.StartupPath.TrimEnd('/') + "/");
            string relative = Uri.UnescapeDataString(startup.MakeRelativeUri(new Uri(Path.Combine(BinFolder, folder))).ToString());
            RaptorSettings.Source.SetSetting(new Setting(group, "Folder", false, relative.Replace('/', '\\')));
        }
    }
}
