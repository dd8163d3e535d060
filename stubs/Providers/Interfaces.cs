// Stands in for the host's interface assembly, Providers: the members the host calls on a provider.
using System;
using System.Collections.Generic;

namespace Providers
{
    public interface IProvider
    {
        string Title { get; }
        Uri Logo { get; }
        bool IsAvailable { get; }
        ISearchFolder RootFolder { get; }
        ISearchFolder GetFolder(string path);
        ISearch NewSearch(ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList,
            List<string> includeIfNotTheseFilterList, bool bIncludeFolders, int nNumResultsToGet);
        ISearchResult ConstructSearchResult(string Title, string URI, string CompositeURI, string ThumbnailURI, string PurchaseURI);
    }

    public interface ICyrofenContentProvider
    {
        string FeatureID { get; }
        string LandingPageShortText { get; }
        string LandingPageLongText { get; }
        string LandingPageUnavailableTooltip { get; }
        void InitializeMediaCollection(MediaCollection media);
        bool InitializeRootPath(string path);
    }

    // Icon is left out: its type, ImageSource, is in PresentationCore, which Mono lacks.
    public interface ISearchFolder
    {
        string Title { get; }
        string Path { get; }
        bool HasChildren { get; }
        SearchList<ISearchFolder> Subfolders { get; }
    }

    public interface ISearchResult
    {
        string URI { get; }
    }

    public class SearchList<T> : List<T>
    {
    }
}

namespace Providers.Helpers
{
    public class FileSystemResult : ISearchResult
    {
        public FileSystemResult(string path)
        {
            URI = path;
        }

        public string URI { get; private set; }
    }
}
