/*
 * Represents one file-system directory as a search folder. Its title is the directory's last name
 * component, and its path is the one it was created with. Its first-level subdirectories are
 * listed on first request, wrapped in new Folder objects and kept, so each level of a tree is read
 * only when someone asks for it.
 */
using System;
using System.IO;
using System.Windows.Media;
using Providers;

namespace SearchClipart
{
    class Folder : ISearchFolder
    {
        private String _path;

        // ISearchFolder members
        public string Title
        {
            get;
            private set;
        }

        public string Path
        {
            get
            {
                return _path;
            }
        }

        public ImageSource Icon
        {
            get
            {
                return null;
            }

        }

        public override string ToString()
        {
            return Title;
        }

        // ISearchFolderWithChildren members
        public bool HasChildren
        {
            get
            {
                // Reading this triggers the directory listing in Subfolders.
                return Subfolders.Count > 0;
            }
        }

        /// <summary>
        /// Stays null until Subfolders is first read; after that the same list is returned, so
        /// later changes on disk are not seen.
        /// </summary>
        SearchList<ISearchFolder> _subFolders = null;

        public SearchList<ISearchFolder> Subfolders
        {
            get
            {
                if (_subFolders == null)
                {
                    // If listing fails, the error is swallowed and the list keeps whatever was
                    // added so far, which may be nothing.
                    try
                    {
                        //just find the first level directories

                        _subFolders = new SearchList<ISearchFolder>();

                        foreach (string path in Directory.GetDirectories(_path))
                        {
                            Subfolders.Add(new Folder(path));
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }

                return _subFolders;

            }
        }


        public Folder(String path)
        {
            _path = path;

            DirectoryInfo di = new DirectoryInfo(path);

            Title = di.Name.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        }
    }
}
