/*
 * Wraps one XML language file whose root element RaptorLanguageFile carries name and about
 * attributes and holds Block elements made of keyed Item elements. Load must succeed before Name,
 * About or Translate give results. Clone yields a copy with its own parsed document.
 */
using System;
using System.Xml;
using Raptor.Settings;
using Raptor.Shared;

namespace Raptor.Core
{
    public class Language : IComponentInfo, ICloneable
    {
        private XmlDocument doc = new XmlDocument();
        private string _name;
        private string _about;
        private string _fileName;

        public string Name
        {
            get { return _name; }
        }

        public string About
        {
            get { return _about; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public void Save(string fileName)
        {
            try
            {
                doc.Save(fileName);
            }
            catch (Exception e)
            {
                // Any save error surfaces as IOException, with the original error as the inner
                // exception.
                throw new System.IO.IOException("CantSaveLanguageFile", e);
            }
        }

        public void Load(string fileName)
        {
            try
            {
                doc.Load(fileName);
            }
            catch (Exception e)
            {
                throw new System.IO.FileLoadException("CantLoadLanguageFile", fileName, e);
            }

            try
            {
                // Set before the attributes are read, so after a BadLanguageFile error the file
                // name and document already belong to the new file while Name and About keep their
                // old values.
                _fileName = fileName;
                // A missing root or attribute gives a null reference here, which is reported as
                // BadLanguageFile.
                _name = doc.SelectSingleNode("RaptorLanguageFile").Attributes["name"].Value;
                _about = doc.SelectSingleNode("RaptorLanguageFile").Attributes["about"].Value;
            }
            catch (Exception e)
            {
                throw new System.IO.FileLoadException("BadLanguageFile", fileName, e);
            }
        }

        #region Translate

        public string Translate(LanguageBlock block, string key)
        {
            if (key == null)
            {
                return null;
            }

            try
            {
                // The enum member's name picks the block; e.g. a block value named Main with key
                // "Save" gives RaptorLanguageFile/Block[@name="Main"]/Item[@key = "Save"]. The key
                // is inserted as it is, so a double quote in it makes the expression invalid.
                XmlNode node =
                    doc.SelectSingleNode(
                        "RaptorLanguageFile/Block[@name=\"" + Enum.GetName(typeof (LanguageBlock), block) + "\"]/Item[@key = \"" +
                        key + "\"]");

                if (node == null)
                {
                    return null;
                }

                // Заранее отменяем лишние проверки как на стороне Raptor, так и на стороне плагина.
                XmlAttribute xmlAttribute = node.Attributes["translation"];
                // An item without a translation attribute yields null, just as a missing item
                // does.
                return xmlAttribute == null ? null : xmlAttribute.Value;
            }
            catch (System.Xml.XPath.XPathException)
            {
                // An expression that cannot be parsed is treated like an untranslated key.
                return null;
            }
        }

        #endregion

        public static Language Clone(Language source)
        {
            if (source == null)
            {
                return null;
            }
            else
            {
                return (Language)source.Clone();
            }
        }

        public object Clone()
        {
            Language l = new Language();
            // XmlDocument.Clone copies the whole node tree, so edits to the copy do not reach this
            // document.
            l.doc = (XmlDocument)doc.Clone();
            l._name = _name;
            l._fileName = _fileName;
            l._about = _about;

            return l;
        }
    }
}
