/*
 * Loads and configures skins through the shared RCManager base, which is given the name "Skin" and
 * the settings source. Each of Folder, Name and Extention reads its value by name through
 * GetSetting, passing "Skin", "Classic" and "*.skn" respectively as the default. Each setter
 * writes through SetComponentSetting. Skin files are built by LoadModule.
 */
using Raptor.Settings;
using System.Windows.Forms;

namespace Raptor.Core
{
    public sealed class SkinManager : RCManager<Skin>
    {
        public SkinManager(ISettingsSource source)
            : base("Skin", source) { }

        protected override void SetCollectionInfo(Skin item)
        {
        }

        protected override void SaveCollectionInfo()
        {
        }

        protected override void LoadCollectionInfo()
        {
        }

        /// <summary>
        /// Parses the file as skin XML, then converts the parsed result into a Skin object.
        /// </summary>
        protected override Skin LoadModule(string fileName)
        {
            return RaptorSkinXml.LoadRaptorSkinXml(fileName).ToRaptorSkin();
        }


        public override string Folder
        {
            get { return (string)GetSetting(SettingGroup, "Folder", false, @"Skin"); }
            set { SetComponentSetting(value, "Folder"); }
        }

        public override string Name
        {
            get { return (string)GetSetting(SettingGroup, "Name", false, @"Classic"); }
            set { SetComponentSetting(value, "Name"); }
        }

        protected override string Extention
        {
            get { return (string)GetSetting(SettingGroup, "Extention", false, @"*.skn"); }
            set { SetComponentSetting(value, "Extention"); }
        }
    } //SkinManager
}
