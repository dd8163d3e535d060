/*
 * Exercises ClipartProvider through the interfaces the host uses, against a copy of the sample
 * disc folder CLIPART that each test makes in its own temporary folder and deletes afterwards. A
 * provider first gets the host's disc description, then finds its content in one of three ways: a
 * path given to InitializeRootPath, a Path value under a registry key named after the disc's long
 * name, or the disc folder that DiscFinder finds under DISC_MEDIA_ROOT. Searches go through Run,
 * which blocks until the background search ends, so results can be checked at once. Result file
 * names are compared as one sorted, space-separated string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.Win32;
using Providers;
using Xunit;

// DISC_MEDIA_ROOT and the registry are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SearchClipart.Tests
{
    public class ClipartProviderTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own random temporary
        /// folder.
        /// </summary>
        private readonly string m_Temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string m_Sample;

        public ClipartProviderTests()
        {
            // A copy of the sample disc, so that a test may take it out of the drive.
            m_Sample = Path.Combine(m_Temp, "CLIPART");
            // The copy is named CLIPART, the same as the disc label, so with DISC_MEDIA_ROOT set
            // to m_Temp it is seen as the disc in the drive.
            CopySample(m_Sample);
        }

        /// <summary>
        /// Only files are enumerated, so an empty folder in the sample is not copied. Substring
        /// keeps the leading separator, so source\Extras\Content\cat.png becomes
        /// destination\Extras\Content\cat.png.
        /// </summary>
        private static void CopySample(string destination)
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CLIPART");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = destination + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>
        /// The variable is cleared first so the next test starts with no disc root, and then the
        /// whole temporary tree is deleted, including any copy a test has moved.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DISC_MEDIA_ROOT", null);
            Directory.Delete(m_Temp, true);
        }

        /// <summary>
        /// The label is always CLIPART; only the names vary, because the tests show the title, the
        /// feature ID and the registry key follow from them.
        /// </summary>
        private static MediaCollection HostDiscs(string longName = "Windows Clipart", string shortName = "Clip Art")
        {
            return new MediaCollection { new Disc { LongName = longName, ShortName = shortName, Label = "CLIPART" } };
        }

        private static ClipartProvider NewProvider(string longName = "Windows Clipart", string shortName = "Clip Art")
        {
            ClipartProvider provider = new ClipartProvider();
            provider.InitializeMediaCollection(HostDiscs(longName, shortName));
            return provider;
        }

        private ClipartProvider InstalledProvider()
        {
            ClipartProvider provider = NewProvider();
            provider.InitializeRootPath(m_Sample);
            return provider;
        }

        /// <summary>
        /// Empty entries are dropped, so an empty path returns the folder itself. Single throws
        /// when no subfolder, or more than one, has the title.
        /// </summary>
        private static ISearchFolder Walk(ISearchFolder folder, string titles)
        {
            foreach (string title in titles.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                folder = folder.Subfolders.Single(f => f.Title == title);
            return folder;
        }

        /// <summary>
        /// Type lists are space-separated; an empty string gives an empty list.
        /// </summary>
        private static ISearch Run(IProvider provider, ISearchFolder scope, string keywords, bool recursive = true,
            string types = ".PNG .WMF .JPG", string notTypes = "", bool folders = false)
        {
            ISearch search = provider.NewSearch(scope, recursive, types.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList(),
                notTypes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList(), folders, 100);
            search.Keywords = keywords;
            search.Start();
            search.WaitForCompletion();
            return search;
        }

        /// <summary>
        /// Names are sorted ordinally, so result order does not matter, but a duplicate result
        /// would still show twice.
        /// </summary>
        private static string Names(ISearch search)
        {
            return string.Join(" ", search.Results.Select(r => Path.GetFileName(r.URI)).OrderBy(n => n, StringComparer.Ordinal));
        }

        private static List<string> Titles(ISearchFolder folder)
        {
            return folder.Subfolders.Select(f => f.Title).ToList();
        }

        [Fact]
        public void TheMarkedProviderClassIsCreatedAndAnswers()
        {
            // Single also checks that exactly one class in the assembly is marked, where the host
            // takes the first.
            Type type = typeof(ClipartProvider).Assembly.GetTypes().Single(t => t.IsDefined(typeof(SearchProviderAttribute), false));
            object created = Activator.CreateInstance(type);
            ((ICyrofenContentProvider)created).InitializeMediaCollection(HostDiscs());
            Assert.Equal("Windows Clipart", ((IProvider)created).Title);
        }

        [Fact]
        public void InitializingWithTheHostsDiscsAndWithNone()
        {
            // The feature ID and the root folder title come from the short name: "Clip Art" gives
            // "ClipArtContent" and "Clip Art Media".
            ClipartProvider provider = NewProvider();
            Assert.Equal("ClipArtContent", provider.FeatureID);
            Assert.Equal("Clip Art Media", provider.RootFolder.Title);

            ClipartProvider empty = new ClipartProvider();
            empty.InitializeMediaCollection(new MediaCollection());
            // With no disc description, both stay null.
            Assert.Null(empty.FeatureID);
            Assert.Null(empty.RootFolder);
        }

        [Fact]
        public void AShortNameWithoutASpaceStillInitializes()
        {
            // "Clipart" has no space and still gives "ClipartContent" and "Clipart Media".
            ClipartProvider provider = NewProvider("Windows Clipart", "Clipart");
            Assert.Equal("ClipartContent", provider.FeatureID);
            Assert.Equal("Clipart Media", provider.RootFolder.Title);
        }

        [Fact]
        public void TheLandingPageTextsCarryTheTitle()
        {
            ClipartProvider provider = NewProvider();
            Assert.Equal("Contains Windows Clipart media.", provider.LandingPageShortText);
            Assert.Equal("Windows Clipart provides media you can use on the web and in printed designs.", provider.LandingPageLongText);
            Assert.StartsWith("Windows Clipart does not appear to be installed.", provider.LandingPageUnavailableTooltip);
        }

        [Fact]
        public void InstalledContentIsFoundThroughTheRegistry()
        {
            // The key is named after the long name "Registry Clipart"; its Path value points at
            // the sample copy, whose Extras\Content folder becomes the root.
            string keyName = @"SOFTWARE\Cyrofen\Media\Registry Clipart";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
                key.SetValue("Path", m_Sample);
            try
            {
                ClipartProvider provider = NewProvider("Registry Clipart");
                Assert.True(provider.IsAvailable);
                Assert.Equal(Path.Combine(m_Sample, @"Extras\Content"), provider.RootFolder.Path);
            }
            finally
            {
                // The key is removed in finally because the registry outlives the test process.
                Registry.LocalMachine.DeleteSubKeyTree(keyName);
            }
        }

        [Fact]
        public void InstalledContentIsPickedByTheUser()
        {
            ClipartProvider provider = NewProvider();
            List<string> changes = new List<string>();
            provider.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            // The sample root is accepted, Extras\Content is added to it, and exactly one change
            // event, IsAvailable, is raised.
            Assert.True(provider.InitializeRootPath(m_Sample));
            Assert.Equal(Path.Combine(m_Sample, @"Extras\Content"), provider.RootFolder.Path);
            Assert.Equal(new[] { "IsAvailable" }, changes);

            string content = Path.Combine(m_Sample, "Extras", "Content");
            // A path to the Content folder itself is used as given.
            Assert.True(provider.InitializeRootPath(content));
            Assert.Equal(content, provider.RootFolder.Path);

            Assert.False(provider.InitializeRootPath(null));
        }

        [Fact]
        public void UnavailableContentAndTheInstalledCopyWinningOverTheDisc()
        {
            // The temporary folder holds the sample only one level down, in CLIPART, so it is
            // refused.
            Assert.False(NewProvider().InitializeRootPath(m_Temp));

            // The disc and an installed copy are both present here; the root path shows the
            // installed copy is used.
            Environment.SetEnvironmentVariable("DISC_MEDIA_ROOT", m_Temp);
            string installed = Path.Combine(m_Temp, "Installed");
            CopySample(installed);
            ClipartProvider provider = NewProvider();
            Assert.True(provider.IsAvailable);
            Assert.True(provider.InitializeRootPath(installed));
            Assert.Equal(Path.Combine(installed, @"Extras\Content"), provider.RootFolder.Path);
        }

        [Fact]
        public void TheDiscIsFollowedAsItLeavesAndArrives()
        {
            Environment.SetEnvironmentVariable("DISC_MEDIA_ROOT", m_Temp);
            ClipartProvider provider = NewProvider();
            List<string> changes = new List<string>();
            provider.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            // The expected path is built as DiscFinder's full disc path with a trailing separator,
            // followed by Extras\Content.
            string discContent = Path.GetFullPath(m_Sample) + Path.DirectorySeparatorChar + @"Extras\Content";
            Assert.True(provider.IsAvailable);
            Assert.Equal(discContent, provider.RootFolder.Path);

            string away = Path.Combine(m_Temp, "Away");
            Directory.Move(m_Sample, away);
            // MediaChanged makes every DiscFinder look again; with the folder moved away there is
            // no disc, and the root path becomes NODISC.
            DiscFinder.MediaChanged();
            Assert.False(provider.IsAvailable);
            Assert.Equal("NODISC", provider.RootFolder.Path);

            Directory.Move(away, m_Sample);
            DiscFinder.MediaChanged();
            Assert.True(provider.IsAvailable);
            Assert.Equal(discContent, provider.RootFolder.Path);
            // Leaving and coming back each raise exactly one IsAvailable change.
            Assert.Equal(new[] { "IsAvailable", "IsAvailable" }, changes);
        }

        [Fact]
        public void TheFolderTreeShowsTheCatalogFoldersOnDisk()
        {
            ClipartProvider provider = InstalledProvider();
            Assert.Equal("Clip Art Media", provider.RootFolder.Title);
            // Only Animals and Food show at the top level.
            Assert.Equal(new[] { "Animals", "Food" }, Titles(provider.RootFolder));

            // GetFolder is given the path of a folder found by walking the tree, and must return a
            // folder with the same subfolders.
            ISearchFolder animals = provider.GetFolder(Walk(provider.RootFolder, "Animals").Path);
            Assert.True(animals.HasChildren);
            Assert.Equal(new[] { "Wild" }, Titles(animals));
            Assert.False(Walk(animals, "Wild").HasChildren);
        }

        [Fact]
        public void ALooseSearchFindsEachCatalogFileOnce()
        {
            ClipartProvider provider = InstalledProvider();
            // "cat" fills more than one batch; lion and tiger match both "wild cat" and "big cat".
            Assert.Equal("cat.png catfish.jpg catfood.wmf kitten.png lion.wmf tiger.png", Names(Run(provider, provider.RootFolder, "cat")));
        }

        /// <summary>
        /// A quoted word drops catfish.jpg, lion.wmf and tiger.png; "cat*" drops only lion.wmf and
        /// tiger.png; "*.png" gives every PNG, including apple.png, which does not match "cat".
        /// </summary>
        [Theory]
        [InlineData("\"cat\"", "cat.png catfood.wmf kitten.png")]
        [InlineData("cat*", "cat.png catfish.jpg catfood.wmf kitten.png")]
        [InlineData("*.png", "apple.png cat.png kitten.png tiger.png")]
        public void KeywordForms(string keywords, string expected)
        {
            ClipartProvider provider = InstalledProvider();
            Assert.Equal(expected, Names(Run(provider, provider.RootFolder, keywords)));
        }

        /// <summary>
        /// Without recursion only the files directly in Animals are found; with it, lion.wmf and
        /// tiger.png from Animals/Wild are added.
        /// </summary>
        [Theory]
        [InlineData("Animals", false, "cat.png kitten.png")]
        [InlineData("Animals", true, "cat.png kitten.png lion.wmf tiger.png")]
        public void TheScopeLimitsTheSearch(string scope, bool recursive, string expected)
        {
            ClipartProvider provider = InstalledProvider();
            Assert.Equal(expected, Names(Run(provider, Walk(provider.RootFolder, scope), "cat", recursive)));
        }

        /// <summary>
        /// The upper-case type names match lower-case extensions. With an empty include list and
        /// .JPG excluded, cat.txt is found but catfish.jpg is not.
        /// </summary>
        [Theory]
        [InlineData(".WMF", "", "catfood.wmf lion.wmf")]
        [InlineData("", ".JPG", "cat.png cat.txt catfood.wmf kitten.png lion.wmf tiger.png")]
        public void TypeFilters(string types, string notTypes, string expected)
        {
            ClipartProvider provider = InstalledProvider();
            Assert.Equal(expected, Names(Run(provider, provider.RootFolder, "cat", true, types, notTypes)));
        }

        /// <summary>
        /// With folders included, "*.*" at the root, without recursion, gives only the folders
        /// Animals and Food; "Wil", with recursion, gives the folder Wild as well as lion.wmf and
        /// tiger.png.
        /// </summary>
        [Theory]
        [InlineData("", "*.*", false, "Animals Food")]
        [InlineData("", "Wil", true, "Wild lion.wmf tiger.png")]
        public void FoldersInResults(string scope, string keywords, bool recursive, string expected)
        {
            ClipartProvider provider = InstalledProvider();
            Assert.Equal(expected, Names(Run(provider, Walk(provider.RootFolder, scope), keywords, recursive, folders: true)));
        }

        /// <summary>
        /// A scope that wraps a real folder and cancels Search the first time its Path is read;
        /// Search must be set before the search starts.
        /// </summary>
        private class CancellingScope : ISearchFolder
        {
            public ISearchFolder Folder;
            public ISearch Search;
            public string Title { get { return Folder.Title; } }
            public string Path { get { Search.Cancel(); return Folder.Path; } }
            public bool HasChildren { get { return Folder.HasChildren; } }
            public SearchList<ISearchFolder> Subfolders { get { return Folder.Subfolders; } }
        }

        [Fact]
        public void ProgressStaysBelowAHundredAndACancelledSearchStops()
        {
            ClipartProvider provider = InstalledProvider();
            ISearch search = Run(provider, provider.RootFolder, "cat");
            // A finished search leaves Progress between 50 and 99.99, never at 100.
            Assert.InRange(search.Progress, 50, 99.99);

            // The scope cancels the search as soon as the search reads where to look.
            CancellingScope scope = new CancellingScope { Folder = provider.RootFolder };
            scope.Search = provider.NewSearch(scope, true, new List<string> { ".PNG" }, new List<string>(), false, 100);
            scope.Search.Keywords = "cat";
            scope.Search.Start();
            scope.Search.WaitForCompletion();
            // Cancelled when it reads the scope's path, the search returns no results and leaves
            // Progress at 0.
            Assert.Empty(scope.Search.Results);
            Assert.Equal(0, scope.Search.Progress);
        }

        [Fact]
        public void ConstructSearchResultKeepsTheUri()
        {
            // Title, composite, thumbnail and purchase URIs may be null; only the URI is kept.
            Assert.Equal("/clipart/cat.png", NewProvider().ConstructSearchResult("Cat", "/clipart/cat.png", null, null, null).URI);
        }

        [Fact]
        public void TheLogoAndFolderIconsAreInTheAssembly()
        {
            // Every WPF host has the "pack" URI scheme registered; Logo needs it.
            Assert.Equal("pack", System.IO.Packaging.PackUriHelper.UriSchemePack);
            // Only the file name at the end of the logo's pack URI is checked.
            string logo = Path.GetFileName(new ClipartProvider().Logo.AbsolutePath);
            List<string> names = new List<string>();
            // Assert.Subset takes the larger set first, so the logo and both folder icons must all
            // be among the compiled resources.
            using (Stream stream = typeof(ClipartProvider).Assembly.GetManifestResourceStream("SearchClipart.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
                foreach (System.Collections.DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);
            Assert.Subset(new HashSet<string>(names), new HashSet<string> { logo, "content_present.png", "content_not_present.png" });
        }
    }
}
