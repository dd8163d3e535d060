// Stands in for the host's interface assembly, Providers: a search that runs on a background thread.
using System.ComponentModel;
using System.Threading;

namespace Providers
{
    public interface ISearch
    {
        string Keywords { get; set; }
        double Progress { get; }
        SearchList<ISearchResult> Results { get; }
        void Start();
        void Cancel();
        void WaitForCompletion();
    }

    public abstract class ThreadedSearch : ISearch
    {
        private readonly BackgroundWorker m_Worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ManualResetEvent m_Done = new ManualResetEvent(false);

        protected ThreadedSearch()
        {
            Results = new SearchList<ISearchResult>();
            m_Worker.DoWork += OnSearch;
            m_Worker.RunWorkerCompleted += (sender, e) => m_Done.Set();
        }

        public string Keywords { get; set; }
        public double Progress { get; protected set; }
        public SearchList<ISearchResult> Results { get; private set; }
        public bool CancellationPending { get { return m_Worker.CancellationPending; } }

        public abstract void OnSearch(object sender, DoWorkEventArgs e);

        public void Start()
        {
            m_Done.Reset();
            m_Worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            m_Worker.CancelAsync();
        }

        public void WaitForCompletion()
        {
            m_Done.WaitOne();
        }
    }
}
