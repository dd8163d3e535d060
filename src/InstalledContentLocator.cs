/*
 * Locates installed clipart by reading an install path from the registry and passing the chosen
 * folder to a ContentDatabase as its root, which opens its catalog lazily once IsAvailable is
 * read. Initialize and InitializeRootPath both clear the root first, so a failed lookup leaves no
 * stale root behind.
 */
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace SearchClipart
{
    // Provides the path to the installed clipart content on the end-user machine
    public class InstalledContentLocator : ContentLocator
    {
        private ContentDatabase m_Database = null;

        public InstalledContentLocator()
        {
            Database = new ContentDatabase();
        }

        public bool IsAvailable
        {
            get { return Database.IsAvailable; }
        }

        public ContentDatabase Database
        {
            get { return m_Database;  }
            private set { m_Database = value; }
        }


        // Initialize the locator, using disc information supplied by the host
        public void Initialize(Providers.Disc contentDiscInfo)
        {
            try
            {
                // Clearing the root also disposes any open connection, so a missing key or a
                // caught exception leaves the locator unavailable.
                Database.ContentRoot = null;
                string strKeyName = "SOFTWARE\\Cyrofen\\Media\\" + contentDiscInfo.LongName;
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(strKeyName);
                if (rk != null)
                {
                    string strPath = (string)rk.GetValue("Path");
                    rk.Close();

                    InitializeRootPath(strPath);
                }
            }
            catch
            {
            }
        }

        public void InitializeRootPath(string path)
        {
            // now look for the content folder
            Database.ContentRoot = null;
            string strRootPath = path;
            // For example, with D:\Media, D:\Media\Extras\Content becomes the root if it exists;
            // otherwise D:\Media is used if it exists.
            if (Directory.Exists(Path.Combine(strRootPath, @"Extras\Content")))
            {
                strRootPath = Path.Combine(strRootPath, @"Extras\Content");
            }

            if (Directory.Exists(strRootPath))
            {
                // It exists!
                Database.ContentRoot = strRootPath;
            }
        }
    }
}
