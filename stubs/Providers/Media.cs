// Stands in for the host's interface assembly, Providers: the disc descriptions the host hands in.
using System;
using System.Collections.Generic;

namespace Providers
{
    // Marks the class that the host creates from a provider assembly.
    [AttributeUsage(AttributeTargets.Class)]
    public class SearchProviderAttribute : Attribute
    {
    }

    public class Disc
    {
        public string LongName { get; set; }
        public string ShortName { get; set; }
        public string Label { get; set; }
    }

    public class MediaCollection : List<Disc>
    {
    }
}
