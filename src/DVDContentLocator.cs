using System.ComponentModel;
using Providers;

namespace SearchClipart
{
    /// <summary>
    /// Points the content database at the disc's content folder while the disc finder reports a
    /// path, and at a "NODISC" placeholder otherwise.
    /// </summary>
    public class DVDContentLocator : ContentLocator, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler m_OnPropertyChanged;
        private ContentDatabase m_Database;

        #endregion

        private Providers.DiscFinder m_DiscFinder = new DiscFinder();

        public DVDContentLocator()
        {
            this.Database = new ContentDatabase();
            this.Database.ContentRoot = "NODISC";
        }

        public bool IsAvailable
        {
            get { return this.Database.IsAvailable; }
        }

        public ContentDatabase Database
        {
            get
            {
                return m_Database;
            }
            private set
            {
                m_Database = value;
            }
        }

        public void Initialize(Disc contentDiscInfo)
        {
            // Subscribed before the label is set, so a status change raised by setting it is not
            // missed.
            m_DiscFinder.PropertyChanged +=
                new PropertyChangedEventHandler(OnDiscStatusChanged);

            m_DiscFinder.DiscLabel = contentDiscInfo.Label;
        }

        public void OnDiscStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_DiscFinder.DiscPath == null)
            {
                this.Database.ContentRoot = "NODISC";
            }
            else
            {
                // DiscPath is joined without a separator, so it must end in one: "E:\" gives
                // "E:\Extras\Content".
                this.Database.ContentRoot = m_DiscFinder.DiscPath + "Extras\\Content";
            }
            // Raised for every disc finder change, whatever property changed.
            NotifyPropertyChanged("IsAvailable");
        }


        #region INotifyPropertyChanged Members
        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { m_OnPropertyChanged += value; }
            remove { m_OnPropertyChanged -= value; }
        }

        //This is the method that notifies any handler (if subscribed) that the property has changed.
        public void NotifyPropertyChanged(string info)
        {
            // Raise the PropertyChanged event, passing the name of the property whose value has changed.
            if (m_OnPropertyChanged != null)
            {
                // Construct the property changed event and pass the details of what property has changed.
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(info);

                // Raise the event.
                m_OnPropertyChanged(this, args);
            }
        }

        #endregion
    }
}
