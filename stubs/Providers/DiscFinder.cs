// Stands in for the host's interface assembly, Providers: DiscFinder is the host's disc-drive watcher,
// a device, and is not rebuilt. Here discs appear as subfolders of the folder that DISC_MEDIA_ROOT
// names (as /media does), and MediaChanged() stands for the system's media-change notice.
using System;
using System.ComponentModel;
using System.IO;

namespace Providers
{
    public class DiscFinder : INotifyPropertyChanged
    {
        private static event Action s_MediaChanged;
        private string m_DiscLabel;

        public event PropertyChangedEventHandler PropertyChanged;

        public DiscFinder()
        {
            s_MediaChanged += Look;
        }

        public static void MediaChanged()
        {
            Action handlers = s_MediaChanged;
            if (handlers != null)
                handlers();
        }

        public string DiscLabel
        {
            get { return m_DiscLabel; }
            set
            {
                m_DiscLabel = value;
                Look();
            }
        }

        public string DiscPath { get; private set; }

        private void Look()
        {
            string root = Environment.GetEnvironmentVariable("DISC_MEDIA_ROOT");
            string disc = (root == null || m_DiscLabel == null) ? null : Path.Combine(root, m_DiscLabel);
            DiscPath = (disc != null && Directory.Exists(disc)) ? Path.GetFullPath(disc) + Path.DirectorySeparatorChar : null;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("DiscPath"));
        }
    }
}
