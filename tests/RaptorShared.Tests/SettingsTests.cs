/*
 * Tests of the settings layer and the licence gate, each starting from the base class's clean
 * registry key and unlocked licence. Most tests change values through the RaptorSettings groups,
 * call SaveToSource, then NewProcess, so the reads that follow must come from the stored source
 * and not from the dropped static objects. Others check the defaults on a clean key, the proxy
 * built from connection values, and the Run entry for launching at startup.
 */
using System;
using System.Drawing;
using System.Net;
using System.Security;
using System.Windows.Forms;
using Microsoft.Win32;
using Raptor.Core;
using Raptor.Settings;
using Raptor.Shared;
using Xunit;

namespace Raptor.Tests
{
    public class SettingsTests : RaptorTest
    {
        [Fact]
        public void WrongKeyLeavesTheLibraryLocked()
        {
            // Undoes the base constructor's unlocked licence; NewProcess then drops any settings
            // objects made while the library was unlocked, so later reads must pass the check
            // again.
            SetLicence(false, false);
            NewProcess();

            // Two keys are entered so the test also covers a key given after a failed one; every
            // access below is still expected to throw SecurityException.
            SecurityCheck.EnterKey("not a licence key");
            SecurityCheck.EnterKey("a second key is not looked at");

            // Each lambda reaches a different entry point (settings groups, the language manager,
            // table, dialer and the engine's Initialize), so the gate is checked on each of these
            // six.
            Assert.Throws<SecurityException>(() => RaptorSettings.Connection);
            Assert.Throws<SecurityException>(() => RaptorSettings.Main);
            Assert.Throws<SecurityException>(() => RaptorCore.LanguageManager);
            Assert.Throws<SecurityException>(() => new Table());
            Assert.Throws<SecurityException>(() => new Dialer());
            Assert.Throws<SecurityException>(() => new DownCore().Initialize());
        }

        [Fact]
        public void SavedValuesAreReadBackByANewSource()
        {
            Assert.True(RaptorSettings.Sound.UseSounds);
            Assert.Equal(3128, RaptorSettings.Connection.ProxyPort);
            Assert.Equal(ActionOnCompleteAll.NoAction, RaptorSettings.Main.ActionOnCompleteAll);

            RaptorSettings.Sound.UseSounds = false;
            RaptorSettings.Connection.ProxyPort = 8080;
            RaptorSettings.Dialer.ConnectionName = "Provider";
            RaptorSettings.Main.ActionOnCompleteAll = ActionOnCompleteAll.StandBy;
            // Fonts are stored as name, size and style strings; the checks below expect these
            // parts back as a 10 point bold font for Waiting rows.
            RaptorSettings.Table.SetSetting("Table", "Waiting_TextFont", new string[] { "Arial", "10", "Bold" });
            // Written through the Sound object but under the Dialer group name, then read through
            // RaptorSettings.Dialer, so the test expects groups to be addressed by the name given,
            // whichever object writes them.
            RaptorSettings.Sound.SetSetting("Dialer", "UserName", "user");
            // SaveToSource must come before NewProcess, or the values are dropped with the static
            // objects and the reads show the defaults again.
            RaptorSettings.SaveToSource();
            NewProcess();

            Assert.False(RaptorSettings.Sound.UseSounds);
            Assert.Equal(8080, RaptorSettings.Connection.ProxyPort);
            Assert.Equal("Provider", RaptorSettings.Dialer.ConnectionName);
            Assert.Equal("user", RaptorSettings.Dialer.UserName);
            Assert.Equal(ActionOnCompleteAll.StandBy, RaptorSettings.Main.ActionOnCompleteAll);
            Assert.Equal(FontStyle.Bold, RaptorSettings.Table.GetRowFont("Waiting").Style);
            Assert.Equal(10f, RaptorSettings.Table.GetRowFont("Waiting").Size);
        }

        [Fact]
        public void ProxyIsBuiltFromConnectionSettings()
        {
            Assert.Null(RaptorSettings.Connection.Proxy);

            RaptorSettings.Connection.UseProxy = true;
            RaptorSettings.Connection.ProxyHost = "proxy.example";
            // A host alone gives an http address on the default port 3128, and no credentials
            // while UseAuthorization is off.
            Assert.Equal(new Uri("http://proxy.example:3128/"), RaptorSettings.Connection.Proxy.Address);
            Assert.Null(RaptorSettings.Connection.Proxy.Credentials);

            RaptorSettings.Connection.UseAuthorization = true;
            RaptorSettings.Connection.UserName = "user";
            RaptorSettings.Connection.Password = "secret";
            // Proxy is read again after the changes, so the test expects each read to reflect the
            // values set since the previous one.
            NetworkCredential credential = (NetworkCredential)RaptorSettings.Connection.Proxy.Credentials;
            Assert.Equal("user", credential.UserName);
            Assert.Equal("secret", credential.Password);
        }

        [Fact]
        public void LaunchOnStartupSetsAndClearsTheRunEntry()
        {
            const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
            // Creates the Run key under the current user if it is absent, so the OpenSubKey reads
            // below do not return null.
            Registry.CurrentUser.CreateSubKey(run).Close();

            MainSettings.LaunchOnStartup = true;
            Assert.True(MainSettings.LaunchOnStartup);
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(run).GetValue("Raptor"));

            MainSettings.LaunchOnStartup = false;
            Assert.False(MainSettings.LaunchOnStartup);
            Assert.Null(Registry.CurrentUser.OpenSubKey(run).GetValue("Raptor"));

            // An entry of another program's path is not Raptor's: reading it clears it.
            Registry.CurrentUser.OpenSubKey(run, true).SetValue("Raptor", "elsewhere.exe");
            Assert.False(MainSettings.LaunchOnStartup);
            Assert.Null(Registry.CurrentUser.OpenSubKey(run).GetValue("Raptor"));
        }

        [Fact]
        public void TableLookHasDefaultsPerColumnAndRowState()
        {
            // Defaults on a clean key, per column name and per row state; colours are compared
            // through ToArgb because Color equality also compares how a colour was made, not only
            // its channels.
            Assert.Equal(130, RaptorSettings.Table.GetColumnWidth("URL"));
            Assert.Equal(HorizontalAlignment.Right, RaptorSettings.Table.GetColumnAlign("FileSize"));
            Assert.Equal(HorizontalAlignment.Center, RaptorSettings.Table.GetColumnAlign("Elapsed"));
            Assert.True(RaptorSettings.Table.GetColumnVisible("Comment"));
            Assert.Equal(Color.FromArgb(204, 255, 204).ToArgb(), RaptorSettings.Table.GetRowBackColor("Downloading").ToArgb());
            Assert.Equal(Color.FromArgb(255, 204, 204).ToArgb(), RaptorSettings.Table.GetRowBackColor("Error").ToArgb());
            Assert.Equal(Color.FromArgb(44, 44, 44).ToArgb(), RaptorSettings.Table.GetRowForeColor("Stopped").ToArgb());
            Assert.Equal(FontStyle.Bold, RaptorSettings.Table.GetRowFont("Downloading").Style);
            Assert.Equal(FontStyle.Italic, RaptorSettings.Table.GetRowFont("Error").Style);
        }

        [Fact]
        public void TableLookReadsStoredValues()
        {
            RaptorSettings.Table.SetColumnWidth("URL", 300);
            RaptorSettings.Table.SetColumnVisible("Comment", false);
            RaptorSettings.Table.SetSetting("Table", "URL_Align", "Center");
            // Colours are stored as three bytes, read back as red, green and blue, as the
            // Color.FromArgb checks below show.
            RaptorSettings.Table.SetSetting("Table", "Error_BackColor", new byte[] { 1, 2, 3 });
            RaptorSettings.Table.SetSetting("Table", "Error_ForeColor", new byte[] { 250, 251, 252 });
            RaptorSettings.Table.SetSetting("Table", "Error_TextFont", new string[] { "Arial", "12", "Underline" });
            RaptorSettings.SaveToSource();
            NewProcess();

            Assert.Equal(300, RaptorSettings.Table.GetColumnWidth("URL"));
            Assert.False(RaptorSettings.Table.GetColumnVisible("Comment"));
            Assert.Equal(HorizontalAlignment.Center, RaptorSettings.Table.GetColumnAlign("URL"));
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), RaptorSettings.Table.GetRowBackColor("Error").ToArgb());
            Assert.Equal(Color.FromArgb(250, 251, 252).ToArgb(), RaptorSettings.Table.GetRowForeColor("Error").ToArgb());
            Font font = RaptorSettings.Table.GetRowFont("Error");
            Assert.Equal(12f, font.Size);
            Assert.Equal(FontStyle.Underline, font.Style);
        }
    }
}
