using System.Data.Common;

namespace SearchClipart
{
    // Provides the path to the clipart content for media that is hosted locally (e.g., installed content)
    // or externally (such as on DVD on the system). 
    public interface ContentLocator
    {
        void Initialize(Providers.Disc contentDiscInfo);

        bool IsAvailable { get; }

        ContentDatabase Database { get; }
    }
}
