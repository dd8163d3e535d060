using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows;
using Providers;
using Providers.Helpers;
using System.Data.Common;

namespace SearchClipart
{
    //! Helper class which performs a search in a background thread.
    public class ClipartSearch : ThreadedSearch
    {
        ContentLocator m_ContentLocator;
        ISearchFolder m_SearchScope;
        private bool m_bRecursive;
        private bool m_bIncludeFolders;
        private List<string> m_IncludeFilterList;
        private List<string> m_IncludeIfNotTheseFilterList;
        private int m_nNumToBuffer = 5;

        public ClipartSearch(ContentLocator locator, ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList, List<string> includeIfNotTheseFilterList, bool bIncludeFolders)
        {
            m_ContentLocator = locator;
            m_SearchScope = searchScope;
            m_bRecursive = bRecursive;
            m_IncludeFilterList = includeFilterList;
            m_IncludeIfNotTheseFilterList = includeIfNotTheseFilterList;
            m_bIncludeFolders = bIncludeFolders;
        }

        //! This is where the actual search work gets done ...
        // NO UI WORK HERE - this is in a worker thread, free to run
        public override void OnSearch(object sender, DoWorkEventArgs e)
        {
            if (CancellationPending)
                return;

        
            bool bMatchExact = false;
            string strKeywords = Keywords;

            // Quoting the whole query, as in "red car", asks for an exact keyword match. The
            // quotes are removed before searching.
            if (strKeywords.StartsWith("\"") && strKeywords.EndsWith("\""))
            {
                strKeywords = strKeywords.Trim(new char [] { '"' });
                bMatchExact = true;
            }

            // wildcards also force exact match
            // (actually, under the UEFT code, in Draw, if a wildcard is present then an exact match
            // is forced; but here in Discover, this causes confusion because the user just wants to
            // search a subset of clipart).

            if (strKeywords.Contains("*"))
                bMatchExact = true;

            // now, carry out the search
            if (m_ContentLocator.IsAvailable)
            {
                // A null scope Path searches without a folder restriction. The value 100.0 is the
                // whole progress budget for the search.
                RecursiveDBSearch(strKeywords, m_SearchScope.Path, m_bRecursive, bMatchExact, 100.0);
            }
        }


        private void RecursiveDBSearch(string strKeywords, string searchPath, bool bRecursive, bool bMatchExact, double dTaskAmount)
        {
            List<ISearchResult> subResults = new List<ISearchResult>();
            HashSet<string> foundURIs = new HashSet<string>();

            if (m_bIncludeFolders && searchPath != null)
            {
                FindFolders(strKeywords, searchPath, bRecursive, bMatchExact);

                // Each progress step adds half of what is left in the budget. With 100, the steps
                // go 50, 25, 12.5 and so on, so the total gets close to 100 but never passes it.
                dTaskAmount /= 2;
                Progress += dTaskAmount;
                if (CancellationPending)
                    return;
            }

            using DbDataReader reader = m_ContentLocator.Database.BeginSearch(strKeywords, searchPath, bRecursive, bMatchExact);

            // A non-empty exclusion list switches on "accept any extension not in this list", in
            // addition to the explicit include list. Extensions are compared in upper case with
            // the leading dot, such as ".PNG".
            bool fIncludeAllFilteredExtension = m_IncludeIfNotTheseFilterList.Count > 0;
            string strPath = null;
            while (m_ContentLocator.Database.ReadNext(reader, ref strPath))
            {
                if (CancellationPending)
                    return;

                if ((searchPath != null) && 
                    (!strPath.StartsWith(searchPath, StringComparison.OrdinalIgnoreCase) ||
                     !File.Exists(strPath)))
                {
                    continue;   // this file contains a match (typically the keywords), but we don't want to see it
                }

                string strExtension = Path.GetExtension(strPath).ToUpper();
                if (m_IncludeFilterList.Contains(strExtension) || 
                    (fIncludeAllFilteredExtension && !m_IncludeIfNotTheseFilterList.Contains(strExtension)))
                {
                    // check if this item is already in the list
                    ISearchResult item = new FileSystemResult(strPath);
                    // The same file can come back once for each keyword it matches, so duplicates
                    // are dropped here, whether still in this batch or already flushed.
                    if (!foundURIs.Add(item.URI))
                    {
                        continue;   // it's already in the list
                    }

                    subResults.Add(item);
                    // Results are flushed in batches that grow: 5, then 15, 25 and so on up to
                    // 105, then 355, 605 and onward. Early results appear quickly while later
                    // flushes stay few.
                    if (subResults.Count >= m_nNumToBuffer)
                    {
                        Results.AddRange(subResults);
                        subResults.Clear();

                        if (m_nNumToBuffer < 100)
                            m_nNumToBuffer += 10;
                        else
                            m_nNumToBuffer += 250;

                        dTaskAmount /= 2;
                        Progress += dTaskAmount;
                    }
                }
            }

            // add the rest
            if (subResults.Count > 0)
            {
                Results.AddRange(subResults);
            }

            dTaskAmount /= 2;
            Progress += dTaskAmount;
        }

        /// <summary>
        /// Adds folders that match the keywords as results. A non-recursive "*.*" search at the
        /// root uses the catalog's top-level folders; every other case scans the file system.
        /// </summary>
        private void FindFolders(string strKeywords, string searchPath, bool bRecursive, bool bMatchExact)
        {
            // handle the special case of the root by using the database

            if (searchPath == m_ContentLocator.Database.ContentRoot && strKeywords == "*.*" && !bRecursive)
            {
                List<string> folders = new List<string>();

                m_ContentLocator.Database.FindTopLevelFolders(folders);
                foreach (string path in folders)
                {
                    Results.Add(new FileSystemResult(path));
                }
            }
            else
            {
                // find subfolders (recursive or not) that match the keywords

                SearchOption option = (bRecursive) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

                try
                {
                    if (!bMatchExact)
                    {
                        // A loose match becomes a substring pattern for the directory scan. For
                        // example, "cat" becomes "*cat*".
                        strKeywords = "*" + strKeywords + "*";
                    }

                    foreach (string path in Directory.GetDirectories(searchPath, strKeywords, option))
                    {
                        Results.Add(new FileSystemResult(path));
                    }
                }
                catch (IOException ex)
                {

                }
            }
        }
    }   // end of ClipartSearch
}   // end of namespace SearchClipart
