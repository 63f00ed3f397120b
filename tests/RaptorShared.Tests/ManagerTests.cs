/*
 * Tests the language and skin managers and the files they read and write. The constructor builds a
 * TestLanguages folder from a copy of the shipped English file, a German file written here and a
 * Broken.lng that has no name, then points the Language folder at it. The language tests check
 * listing, translating, the cached collection, an empty folder, and saving and cloning. The skin
 * tests load Classic and save a changed skin to a file in the same folder, including one without
 * optional images and one that is malformed.
 */
using System;
using System.Drawing;
using System.IO;
using Raptor.Core;
using Raptor.Shared;
using Xunit;

namespace Raptor.Tests
{
    public class ManagerTests : RaptorTest
    {
        private static readonly string Languages = Path.Combine(BinFolder, "TestLanguages");
        private static readonly string English = Path.Combine(BinFolder, "Language", "English.lng");

        public ManagerTests()
        {
            if (Directory.Exists(Languages))
                Directory.Delete(Languages, true);
            Directory.CreateDirectory(Languages);
            File.Copy(English, Path.Combine(Languages, "English.lng"));
            WriteLanguage("Deutsch", "German", "Herunterladen...");
            // A file without a name attribute, used to check that the manager leaves it out of its
            // list.
            File.WriteAllText(Path.Combine(Languages, "Broken.lng"), "<RaptorLanguageFile about=\"no name\" />");
            UseFolder("Language", "TestLanguages");
        }

        private static void WriteLanguage(string name, string about, string downloading)
        {
            // Writes a minimal language: a name, a description, and one Messages block with the
            // single key Downloading.
            File.WriteAllText(Path.Combine(Languages, name + ".lng"),
                "<RaptorLanguageFile name=\"" + name + "\" about=\"" + about + "\"><Block name=\"Messages\">" +
                "<Item key=\"Downloading\" translation=\"" + downloading + "\" /></Block></RaptorLanguageFile>");
        }

        [Fact]
        public void LanguageManagerListsItsFolderAndTranslates()
        {
            LanguageManager manager = RaptorCore.LanguageManager;

            // Only English and Deutsch are counted, so Broken.lng is left out.
            Assert.Equal(2, manager.Count);
            int german = manager.Names.IndexOf("Deutsch");
            Assert.Equal("German", manager.Descriptions[german]);
            Assert.EndsWith("Deutsch.lng", manager.FileNames[german]);
            Assert.Equal("English", manager.Descriptions[manager.Names.IndexOf("English")]);

            manager.SelectItem("Deutsch");
            Assert.Equal("Deutsch", manager.Name);
            Assert.Equal("Herunterladen...", manager.CurrentItem.Translate(LanguageBlock.Messages, "Downloading"));
            // A missing key gives null, and so does a known key asked for in another block.
            Assert.Null(manager.CurrentItem.Translate(LanguageBlock.Messages, "NoSuchKey"));
            Assert.Null(manager.CurrentItem.Translate(LanguageBlock.Error, "Downloading"));

            // After an unknown name, Name still matches the current item.
            manager.SelectItem("Klingon");
            Assert.Equal(manager.CurrentItem.Name, manager.Name);
        }

        [Fact]
        public void ShippedEnglishHasEveryMessageTheCodeTranslates()
        {
            // Points back at the shipped folder so that the real English file is checked.
            UseFolder("Language", "Language");
            LanguageManager manager = RaptorCore.LanguageManager;
            manager.SelectItem(manager.Name);

            Assert.Equal("English", manager.CurrentItem.Name);
            foreach (string key in new string[] { "Downloading", "ServerAskToWait", "NextTry", "min", "ConnectionLost",
                "IPFailed", "PluginAskToWait", "sec", "ThenDownloadBegin", "AllDownCompleted" })
            {
                Assert.False(string.IsNullOrEmpty(manager.CurrentItem.Translate(LanguageBlock.Messages, key)), key);
            }
        }

        [Fact]
        public void SecondManagerReadsTheCollectionFromSettingsWhileTheFolderIsUnchanged()
        {
            // After Close, a new language is written, but the folder's write time is set back. The
            // second manager then lists 2 names from settings, and only GetCollection(true) reads
            // the folder again and finds 3.
            RaptorCore.LanguageManager.Close();
            DateTime written = Directory.GetLastWriteTime(Languages);
            WriteLanguage("Francais", "French", "Téléchargement...");
            Directory.SetLastWriteTime(Languages, written);
            NewProcess();

            LanguageManager second = RaptorCore.LanguageManager;
            Assert.Equal(2, second.Names.Count);
            Assert.Equal(-1, second.Names.IndexOf("Francais"));

            Assert.True(second.GetCollection(true));
            Assert.Equal(3, second.Names.Count);
            Assert.Equal("French", second.Descriptions[second.Names.IndexOf("Francais")]);
        }

        [Fact]
        public void FolderWithoutLanguagesCantGiveACollection()
        {
            LanguageManager manager = RaptorCore.LanguageManager;
            foreach (string file in Directory.GetFiles(Languages))
                File.Delete(file);
            // The write time is moved one minute ahead so that the emptied folder counts as
            // changed. Both reads fail, and a new process can't create the manager at all.
            Directory.SetLastWriteTime(Languages, DateTime.Now.AddMinutes(1));

            Assert.False(manager.GetCollection(false, false));
            Assert.False(manager.GetCollection(false, false));
            NewProcess();
            Assert.Equal("CantGetCollection", Assert.Throws<IOException>(() => RaptorCore.LanguageManager).Message);
        }

        [Fact]
        public void SavedLanguageLoadsBackAndClones()
        {
            // English is saved to a new file and loaded back; the clone keeps the name, the file
            // and the translations.
            Language english = new Language();
            english.Load(English);
            string file = Path.Combine(Languages, "Saved.lng");
            english.Save(file);

            Language saved = new Language();
            saved.Load(file);
            Language copy = Language.Clone(saved);
            Assert.Equal("English", copy.Name);
            Assert.Equal(file, copy.FileName);
            Assert.Equal(english.Translate(LanguageBlock.Messages, "AllDownCompleted"), copy.Translate(LanguageBlock.Messages, "AllDownCompleted"));
            Assert.Null(Language.Clone(null));
            // Cloning null gives null, and cloning a language never loaded gives one without a
            // name.
            Assert.Null(Language.Clone(new Language()).Name);
        }

        [Fact]
        public void SkinManagerLoadsClassic()
        {
            SkinManager manager = RaptorCore.SkinManager;
            manager.SelectItem("Classic");

            Skin classic = manager.CurrentItem;
            Assert.Equal("Classic", classic.Name);
            // Classic's Start button is 1 by 1 and its tray icons are 16 by 16.
            Assert.Equal(new Size(1, 1), classic.Start.Active.Size);
            Assert.Equal(new Size(16, 16), classic.TrayStatus.Idle.Size);
            Assert.Equal(8f, classic.DefaultFont.Size);
        }

        [Fact]
        public void SavedSkinLoadsBackAndClones()
        {
            Skin skin = RaptorSkinXml.LoadRaptorSkinXml(Path.Combine(BinFolder, "Skin", "Classic.skn")).ToRaptorSkin();
            skin.Name = "Dark";
            skin.About = "Dark look";
            skin.MainMenuColor = Color.FromArgb(10, 20, 30);
            skin.Separator1Location = new Point(100, 5);
            skin.ToolStripHeigth = 48;
            skin.DefaultFont = new Font("Tahoma", 8f, FontStyle.Bold | FontStyle.Italic);
            // Start is read, changed and assigned back, which works whether it is a value or a
            // reference type.
            PictureButton start = skin.Start;
            start.Location = new Point(7, 8);
            start.Size = new Size(24, 24);
            skin.Start = start;
            string file = Path.Combine(Languages, "Dark.skn");
            RaptorSkinXml.SaveRaptorSkinXml(file, new RaptorSkinXml(skin));

            Skin dark = Skin.Clone(RaptorSkinXml.LoadRaptorSkinXml(file).ToRaptorSkin());
            Assert.Equal("Dark", dark.Name);
            Assert.Equal("Dark look", dark.About);
            // Colors are compared by ARGB because Color equality also compares how the color was
            // made.
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), dark.MainMenuColor.ToArgb());
            Assert.Equal(new Point(100, 5), dark.Separator1Location);
            Assert.Equal(48, dark.ToolStripHeigth);
            Assert.Equal(new Point(7, 8), dark.Start.Location);
            Assert.Equal(new Size(24, 24), dark.Start.Size);
            Assert.Equal(new Size(16, 16), dark.TrayStatus.Error.Size);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, dark.DefaultFont.Style);
            Assert.Null(Skin.Clone(null));

            // A skin without a separator image or an idle icon loads back without them.
            skin.Separator = null;
            // The tray icons use the same read, change and assign-back pattern as Start.
            TrayIcon tray = skin.TrayStatus;
            tray.Idle = null;
            skin.TrayStatus = tray;
            RaptorSkinXml.SaveRaptorSkinXml(file, new RaptorSkinXml(skin));
            Skin blank = RaptorSkinXml.LoadRaptorSkinXml(file).ToRaptorSkin();
            Assert.Null(blank.Separator);
            Assert.Null(blank.TrayStatus.Idle);

            // A malformed skin file fails to load and can be written again.
            File.WriteAllText(file, "<RaptorSkinXml>");
            // The malformed file throws on load, and the skin is then saved over it again.
            Assert.Throws<InvalidOperationException>(() => RaptorSkinXml.LoadRaptorSkinXml(file));
            RaptorSkinXml.SaveRaptorSkinXml(file, new RaptorSkinXml(skin));
        }
    }
}
