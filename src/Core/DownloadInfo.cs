/*
 * Holds the file name, link, target folder and comment of one download as plain get/set properties
 * with no validation; any value, including null, is stored as given.
 */
namespace Raptor.Core
{
    public class DownloadInfo
    {
        private string fileName;
        private string link;
        private string folder;
        private string comment;

        public string FileName
        {
            get {return fileName;}
            set { fileName = value; }
        }

        public string Link
        {
            get { return link; }
            set { link = value; }
        }

        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }
}
