using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Data;
using System.Data.Common;
using Providers;

namespace SearchClipart
{
    /// <summary>
    /// Wraps the read-only SQLite catalog that sits under ContentRoot. The connection opens lazily
    /// on the first IsAvailable check and is reused after that.
    /// </summary>
    public class ContentDatabase
    {
        private string m_ContentRoot = null;   //!< "C:\\Clipart" typically
        private DbConnection m_DataBase = null;  //!< SQLite connection to the database
        
        public ContentDatabase()
        {
            // do nothing
        }

        public string ContentRoot
        {
            get { return m_ContentRoot; }
            set 
            { 
                // Assigning a root closes and drops the cached connection, so the next IsAvailable
                // opens the catalog under the new root.
                m_ContentRoot = value;
                if (m_DataBase != null)
                    m_DataBase.Dispose();
                m_DataBase = null;
            }
        }

        public bool IsAvailable
        {
            get 
            {
                // A connection that has been set is taken as usable without any further check.
                // Only a null connection triggers another open attempt.
                if (m_DataBase != null)
                    return true;
                return OpenDatabase();
            }
        }

        private bool OpenDatabase()
        {
            if (ContentRoot == null)
                return false;

            // The catalog must be named Content.DB3 and sit directly in the content root. With no
            // such file the content counts as unavailable.
            string strPath = ContentRoot + Path.DirectorySeparatorChar + "Content.DB3";
            if (!File.Exists(strPath))
            {
                return false;
            }

            try
            {
                // This needs the System.Data.SQLite provider to be registered with
                // DbProviderFactories. If it is missing, GetFactory throws, the catch runs, and
                // the method returns false.
                DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.SQLite");
                m_DataBase = factory.CreateConnection();
                m_DataBase.ConnectionString = "Data Source=" + strPath + "; Read Only=True";
                m_DataBase.Open();
                return true;
            }
            catch (Exception ex)
            {
                // Clearing the field means a failed open is retried on the next IsAvailable check
                // instead of leaving a half-made connection behind.
                m_DataBase = null;
                return false;
            }
        }

        /// <summary>
        /// Appends a full path for each folder whose parent is ID 1, as long as that folder exists
        /// on disk. Call this only after IsAvailable is true, because m_DataBase must already be
        /// set.
        /// </summary>
        public void FindTopLevelFolders(List<string> folders)
        {
            try
            {
                using DbCommand command = m_DataBase.CreateCommand();
                command.CommandText = "SELECT Folders.name, Folders.parentID FROM Folders WHERE (Folders.parentID = '1')";  // 1 is always the top level /default folder
                command.CommandType = CommandType.Text; 

                using DbDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string strCurrentName = reader.GetString(0);
                    int nParentID = reader.GetInt32(1);

                    // Figure out the full path for this item ..
                    string strFullPath = GetFullClipartPath(m_DataBase, strCurrentName, nParentID);
                    if (strFullPath != null && Directory.Exists(strFullPath))
                    {
                        folders.Add(strFullPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through leaves nothing behind, so callers never get a partial
                // list. This also clears any entries the caller added before the call.
                folders.Clear();
            }
        }

        /// <summary>
        /// Returns an open reader of (name, parentID) rows, or null when there is no root, an
        /// error, or an unknown scoped folder. Keywords that contain "*." or ".*" are matched
        /// against file names; any other keywords are matched against the keyword index.
        /// </summary>
        public DbDataReader BeginSearch(string strKeywords, string path, bool bRecursive, bool bMatchExact)
        {
            if (ContentRoot == null)
                return null;

            int? searchFolderID = null;

            // The folder ID is looked up only for a non-recursive scoped search. Recursive
            // searches query everything and leave the path filtering to the caller.
            if (path != null && !bRecursive)
            {
                // quick search for files in a particular (non-recursive) folder
                // convert the absolute path (which we own) to a DB path and find its ID in the database
                string dbPath = path.Replace(ContentRoot, "Content");

                searchFolderID = GetFolderID(dbPath, m_DataBase);
                if (searchFolderID == null)
                {
                    // search folder not found in the database - this may be because it's empty
                    return null;
                }
            }

            try
            {
                // System.Data.SQLite leaves a command that is disposed under an open reader to that
                // reader, which the caller disposes.
                using DbCommand command = m_DataBase.CreateCommand();

                if (strKeywords.Contains("*.") || strKeywords.Contains(".*"))
                {
                    // search for all files matching their names
                    strKeywords = strKeywords.ToLower().Replace('*', '%');
                    command.CommandText = "SELECT Files.name, Files.parentID FROM Files WHERE (Files.name LIKE @keywords)";
                    AddParameter(command, "@keywords", strKeywords);
                }
                else
                {
                    // search for indexed keywords
                    command.CommandText = "SELECT Files.name, Files.parentID FROM Keywords INNER JOIN KeywordsToFiles ON KeywordsToFiles.keywordID = Keywords.id INNER JOIN Files ON Files.id = KeywordsToFiles.fileID";

                    strKeywords = strKeywords.ToLower().Replace('*', '%');

                    if (bMatchExact)
                    {
                        command.CommandText += " WHERE (Keywords.keyword LIKE @keywords)";
                        AddParameter(command, "@keywords", strKeywords);
                    }
                    else
                    {
                        // A loose match finds a keyword that starts with the term or has a word
                        // starting with it. For example, "cat" matches "cats" and "wild cat".
                        command.CommandText += " WHERE (Keywords.keyword LIKE @keywordStart  OR Keywords.keyword LIKE @keywordWord)";
                        AddParameter(command, "@keywordStart", strKeywords + "%");
                        AddParameter(command, "@keywordWord", "% " + strKeywords + "%");
                    }
                }

                if (searchFolderID != null)
                {
                    // This is only appended after a WHERE clause, because every branch above ends
                    // in one.
                    command.CommandText += "AND (Files.parentID = @parentID)";
                    AddParameter(command, "@parentID", searchFolderID.ToString());
                }

                command.CommandType = CommandType.Text;

                return command.ExecuteReader();

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Moves to the next row and writes its full path into path. Returns false at the end of
        /// the rows, on a null reader, or on any error, so a null reader from BeginSearch simply
        /// ends the loop.
        /// </summary>
        public bool ReadNext(DbDataReader reader, ref string path)
        {
            try
            {
                if (reader == null)
                {
                    return false;
                }

                if (!reader.Read())
                {
                    return false;
                }

                // rows are tuples of (String, Int)
                // first is the child path
                // next is the parent
                // we need to exand this to a fully qualified path

                string strCurrentName = reader.GetString(0);
                int nParentID = reader.GetInt32(1);

                // Figure out the full path for this item ..
                path = GetFullClipartPath(m_DataBase, strCurrentName, nParentID);
                return (path != null);
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Climbs the Folders parent chain, adding one folder name to the front each step until it
        /// reaches parent 0. The folder whose parent is 0 is the catalog root, and its name is left
        /// out so that ContentRoot takes its place.
        /// </summary>
        private string GetFullClipartPath(DbConnection db, string fileName, int parentID)
        {
            try
            {
                string strRelativePath = fileName;
                // If a folder ID has no row, parentID never changes and this loop does not end.
                while (parentID != 0)
                {
                    // Add the parent folder name, and then ask the database
                    // again for the folders parent (and so on, back to the root)
                    using DbCommand command = db.CreateCommand();
                    command.CommandText = "SELECT Folders.name, Folders.parentID FROM Folders WHERE (Folders.id = '" + parentID + "')";
                    command.CommandType = CommandType.Text;

                    using DbDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        string strParentName = reader.GetString(0);
                        // The value is read through Convert rather than GetInt32, so the parentID
                        // column type is not assumed here.
                        parentID = Convert.ToInt32(reader.GetValue(1));

                        // root has an ID of zero .. stop recursing there.
                        if (parentID != 0)
                        {
                            strRelativePath = strParentName + Path.DirectorySeparatorChar + strRelativePath;
                        }
                    }
                }

                return ContentRoot + Path.DirectorySeparatorChar + strRelativePath;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves a catalog path such as Content\Animals to a folder ID. Each ancestor's ID is
        /// found first, and the top segment is looked up with parent 0, the catalog root's parent.
        /// Returns null if any segment is missing.
        /// </summary>
        private static int? GetFolderID(string path, DbConnection db)
        {
            // An empty path, or a lone separator, ends the recursion with the root's parent, 0.
            // Path.GetDirectoryName of a single segment returns an empty string.
            if (path == "" || path == Path.DirectorySeparatorChar.ToString())
                return 0;

            string parent = Path.GetDirectoryName(path.TrimEnd(new char[] { Path.DirectorySeparatorChar }));
            int? parentID = GetFolderID(parent, db);           // wonky recursion

            string dirName = Path.GetFileName(path);

            // now query the database to find the ID of this path

            try
            {
                using DbCommand command = db.CreateCommand();
                command.CommandText = "SELECT Folders.id FROM Folders WHERE (Folders.name = @name) AND (Folders.parentID = @parentID)";
                AddParameter(command, "@name", dirName);
                // A missing ancestor gives a null parentID, which becomes an empty string here and
                // matches no folder.
                AddParameter(command, "@parentID", parentID.ToString());
                command.CommandType = CommandType.Text;

                using DbDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // there should be only one result ...
                    return reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }


    /// <summary>
    /// This is the tree node for the content root. Its children are the top-level catalog folders
    /// that exist on disk, and they are loaded once when the node is built.
    /// </summary>
    class RootFolder : ISearchFolder
    {
        private ContentLocator m_ContentLocator = null;
        private string m_strTitle = null;
        private SearchList<ISearchFolder> m_Subfolders = null;

        public RootFolder(ContentLocator locator, string strShortBoxUIName)
        {
            ContentLocator = locator;

            // add the visible subfolders ..
            Subfolders = new SearchList<ISearchFolder>();
            // Checking IsAvailable first makes sure the connection is open before
            // FindTopLevelFolders uses it.
            if (ContentLocator.IsAvailable)
            {
                List<string> folders = new List<string>();
                locator.Database.FindTopLevelFolders(folders);

                foreach (string strTopLevelDir in folders)
                {
                    Subfolders.Add(new Folder(strTopLevelDir));
                }
            }

            // this needs to be set after subfolders
            Title = String.Format(Resources.RootFolderName, strShortBoxUIName);
        }

        //----------------------------------------------------
        //             ISearchFolder
        //----------------------------------------------------
        public ContentLocator ContentLocator
        {
            get { return m_ContentLocator; }
            set { m_ContentLocator = value; }
        }

        // name of this folder
        public string Title
        {
            get { return m_strTitle; }
            private set { m_strTitle = value; }
        }

        // Returns the full path to this folder
        public string Path
        {
            get
            {
                return ContentLocator.Database.ContentRoot;
            }
        }

        public override string ToString()
        {
            return Title;
        }

        // returns a list of the subfolders inside this one
        public SearchList<ISearchFolder> Subfolders
        {
            get { return m_Subfolders; }
            private set { m_Subfolders = value; }
        }

        public bool HasChildren
        {
            get { return Subfolders.Count > 0; }
        }

        // returns an image of an icon, suitable for display on a short-box tool
        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                System.Uri bitmapLocation = null;
                if (ContentLocator.IsAvailable)
                {
                    // content is present
                    bitmapLocation = new Uri("pack://application:,,,/SearchClipart;component/content_present.png", UriKind.Absolute);
                }
                else
                {
                    // content is not present
                    bitmapLocation = new Uri("pack://application:,,,/SearchClipart;component/content_not_present.png", UriKind.Absolute);
                }

                System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage(bitmapLocation);
                img.Freeze();   // so that code can be used by other UI threads without problems related to thread owner
                return img;
            }
        }
    }
}
