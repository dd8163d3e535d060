/*
 * Exposes a clip-art content disc as a search provider, reporting whether its content can be
 * reached and building folders and searches over it. InitializeMediaCollection takes the first
 * disc description, hands it to the DVD locator, listens for that locator's changes, and then
 * calls Initialize, which prepares the installed-content locator and the root folder. The two
 * locators share the disc description. ContentLocator prefers installed content over the disc, so
 * the root folder is rebuilt whenever either locator may have changed, after which IsAvailable is
 * announced to subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Providers; // interfaces definition

namespace SearchClipart
{
    // A [SearchProvider] is a class exported from the assembly
    [SearchProvider]
    public class ClipartProvider : IProvider, ICyrofenContentProvider, INotifyPropertyChanged
    {
        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged;

        //This is the method that notifies any handler (if subscribed) that the property has changed.
        public void NotifyPropertyChanged(string info)
        {
            // Raise the PropertyChanged event, passing the name of the property whose value has changed.
            if (PropertyChanged != null)
            {
                // Construct the property changed event and pass the details of what property has changed.
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(info);

                // Raise the event.
                PropertyChanged(this, args);
            }
        }

        public string FeatureID
        {
            get;
            set;
        }

        /// <summary>
        /// Read straight from the disc description, so this and every title-based property below
        /// need ContentDiscInfo to have been set by InitializeMediaCollection.
        /// </summary>
        public string LandingPageTitle
        {
            get
            {
                return ContentDiscInfo.LongName;
            }
        }

        /// <summary>
        /// Inserts the title into a formatted resource string, as do the two properties after it.
        /// </summary>
        public string LandingPageShortText
        {
            get
            {
                return String.Format(Resources.LandingPageShortText, LandingPageTitle);
            }
        }

        public string LandingPageLongText
        {
            get
            {
                return String.Format(Resources.LandingPageLongText, LandingPageTitle);
            }
        }

        public string LandingPageUnavailableTooltip
        {
            get
            {
                return String.Format(Resources.LandingPageUnavailableTooltip, LandingPageTitle);
            }
        }

        /// <summary>
        /// The DVD locator follows the disc drive and the installed locator a folder on disk; both
        /// are created here and set up later by the initialization methods below.
        /// </summary>
        private DVDContentLocator m_DVDContentLocator = new DVDContentLocator();
        private InstalledContentLocator m_InstalledContentLocator = new InstalledContentLocator();

        public void InitializeMediaCollection(MediaCollection media)
        {
            // With no media nothing is set up: ContentDiscInfo stays null and Initialize is not
            // called.
            if (media.Count == 0)
                return; //no media, just return.

            // Only the first disc of the collection is used; any others are ignored.
            this.ContentDiscInfo = media[0];

            m_DVDContentLocator.Initialize(ContentDiscInfo);
            // Each change the DVD locator reports, such as a disc being found or removed, goes to
            // DVDContentLocatorPropertyChanged, which rebuilds the root folder.
            m_DVDContentLocator.PropertyChanged += new PropertyChangedEventHandler(DVDContentLocatorPropertyChanged);
            // Runs only after ContentDiscInfo is set above, because Initialize does nothing while
            // it is null.
            Initialize();
        }

        public ContentLocator ContentLocator
        {
            get
            {
                // Installed content wins whenever it is available, and the disc locator is the
                // fallback even when it is unavailable too. IsAvailable below is therefore false
                // only when neither locator can reach the content.
                if (m_InstalledContentLocator.IsAvailable)
                    return m_InstalledContentLocator;
                else
                    return m_DVDContentLocator;
            }
        }

        public String Title
        {
            get
            {
                return LandingPageTitle;
            }
        }

        public Uri Logo
        {
            get { return new Uri(@"pack://application:,,,/SearchClipart;component/logo.png", UriKind.Absolute); }
        }

        /// <summary>
        /// A fixed identifier: every call builds a new Guid with the same value.
        /// </summary>
        public Guid Guid
        {
            get { return new Guid("565d41e0-6d70-4630-a90b-a70ba5b022cd"); }
        }

        public override string ToString()
        {
            return Title;
        }

        public string TradeMarkSymbol
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Follows whichever locator ContentLocator picks at the moment of the call.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return (ContentLocator.IsAvailable);
            }
        }

        public bool IsRegisterable
        {
            get
            {
                return false;
            }
        }

        public bool IsLibrary
        {
            get
            {
                return true;
            }
        }

        public ISearchFolder RootFolder
        {
            get;
            set;
        }

        //This is the language.  It will be en for English, de for German, etc.
        public string Language
        {
            get;
            set;
        }

        public Disc ContentDiscInfo
        {
            get; set;
        }

        public void Initialize()
        {
            if (ContentDiscInfo != null)
            {
                // Removes the spaces of ShortName and appends "Content": "Clip Art" gives "ClipArtContent".
                this.FeatureID = ContentDiscInfo.ShortName.Replace(" ", "") + "Content";
                m_InstalledContentLocator.Initialize(ContentDiscInfo);
                // The root folder receives the locator chosen at this moment, which is why it is
                // built again each time availability may have changed.
                this.RootFolder = new RootFolder(this.ContentLocator, ContentDiscInfo.ShortName);
            }
        }

        /// <summary>
        /// Points the installed locator at a folder the caller chooses. A null path is refused with
        /// false and changes nothing. Otherwise the root folder is rebuilt, subscribers are told
        /// about IsAvailable, and the return value says whether content can now be reached through
        /// either locator.
        /// </summary>
        public bool InitializeRootPath(string path)
        {
            if (path == null)
                return false;

            m_InstalledContentLocator.InitializeRootPath(path);
            this.RootFolder = new RootFolder(this.ContentLocator, ContentDiscInfo.ShortName);
            NotifyPropertyChanged("IsAvailable");
            return IsAvailable;
        }

        /// <summary>
        /// Any path is wrapped as a folder without checking that it exists.
        /// </summary>
        public ISearchFolder GetFolder(String path)
        {
            return new SearchClipart.Folder(path);
        }

        public ISearch NewSearch(
            ISearchFolder searchScope,
            bool bRecursive,
            List<string> includeFilterList,
            List<string> includeIfNotTheseFilterList,
            bool bIncludeFolders,
            int nNumResultsToGet)
        {
            // The search runs against the locator that is preferred at the time of the call.
            return new ClipartSearch(
                this.ContentLocator,
                searchScope,
                bRecursive,
                includeFilterList,
                includeIfNotTheseFilterList,
                bIncludeFolders);
        }

        /// <summary>
        /// The DVD locator raises this when the disc status changes. Rebuilding the root folder
        /// lets ContentLocator switch to the disc or away from it, and the IsAvailable notice is
        /// passed on to this provider's own subscribers.
        /// </summary>
        private void DVDContentLocatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RootFolder = new RootFolder(this.ContentLocator, ContentDiscInfo.ShortName);
            NotifyPropertyChanged("IsAvailable");
        }

        /// <summary>
        /// The result is built from the URI as a file-system result.
        /// </summary>
        public Providers.ISearchResult ConstructSearchResult(string Title, string URI, string CompositeURI, string ThumbnailURI, string PurchaseURI)
        {
            return new Providers.Helpers.FileSystemResult(URI);
        }
    }
}
