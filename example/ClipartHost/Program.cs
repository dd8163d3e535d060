/*
 * Loads SearchClipart.dll from the program's own folder, creates the class marked with
 * SearchProviderAttribute and drives it as a host would, printing each answer. Arguments are
 * parsed first. The provider then gets one disc description and, with --root, an install folder,
 * before any of its properties are read. It prints the landing-page texts and two levels of the
 * folder tree. Only when keywords are given and the provider is available does it run one search
 * in the chosen scope and print each result's URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Providers;

namespace ClipartHost
{
    // Does the host's part: usage: ClipartHost [--root FOLDER] [--in A/B] [--flat] [--types .PNG,.WMF] [--not .JPG] [--folders] [KEYWORDS]
    static class Program
    {
        /// <summary>
        /// Each option that takes a value reads the next argument with ++i, so that value is not
        /// also taken as a keyword.
        /// </summary>
        static void Main(string[] args)
        {
            string root = null, scopePath = null;
            bool recursive = true, includeFolders = false;
            List<string> types = new List<string> { ".PNG", ".WMF", ".JPG" }, notTypes = new List<string>();
            List<string> keywords = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--root": root = args[++i]; break;
                    case "--in": scopePath = args[++i]; break;
                    case "--flat": recursive = false; break;
                    // The list replaces the defaults and is split on commas with no trimming, so
                    // "--types .PNG,.WMF" gives exactly ".PNG" and ".WMF".
                    case "--types": types = args[++i].Split(',').ToList(); break;
                    case "--not": notTypes = args[++i].Split(',').ToList(); break;
                    case "--folders": includeFolders = true; break;
                    // Any argument that is not a known option becomes a keyword, including a
                    // misspelt option.
                    default: keywords.Add(args[i]); break;
                }
            }

            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SearchClipart.dll"));
            // Passing false to IsDefined skips inherited attributes, so only a class carrying the
            // attribute itself is picked; First throws if the assembly has none.
            Type providerType = plugin.GetTypes().First(t => t.IsDefined(typeof(SearchProviderAttribute), false));
            // One instance serves as both interfaces; each cast throws InvalidCastException if the
            // class lacks that interface.
            object created = Activator.CreateInstance(providerType);
            IProvider provider = (IProvider)created;
            ICyrofenContentProvider content = (ICyrofenContentProvider)created;

            // Every WPF host has the "pack" URI scheme registered; this does it here.
            _ = System.IO.Packaging.PackUriHelper.UriSchemePack;

            // The disc description goes in before any property is read; the tests show the title
            // and the root folder come from it, and with an empty collection RootFolder is null.
            content.InitializeMediaCollection(new MediaCollection { new Disc { LongName = "Windows Clipart", ShortName = "Clip Art", Label = "CLIPART" } });
            // The path is made absolute first, so a relative --root resolves against the current
            // directory; the printed value is whether the provider accepted it.
            if (root != null)
                Console.WriteLine("InitializeRootPath: " + content.InitializeRootPath(Path.GetFullPath(root)));

            Console.WriteLine("Title: " + provider.Title);
            Console.WriteLine("FeatureID: " + content.FeatureID);
            Console.WriteLine("Logo: " + provider.Logo);
            Console.WriteLine("Short text: " + content.LandingPageShortText);
            Console.WriteLine("Long text: " + content.LandingPageLongText);
            Console.WriteLine("IsAvailable: " + provider.IsAvailable);
            // The tooltip is only shown when the provider reports that its content cannot be
            // found.
            if (!provider.IsAvailable)
                Console.WriteLine("Tooltip: " + content.LandingPageUnavailableTooltip);

            // Only the root's subfolders and their children are listed; HasChildren adds a colon
            // to a subfolder that has children.
            ISearchFolder rootFolder = provider.RootFolder;
            Console.WriteLine("Root folder: " + rootFolder.Title + " (" + rootFolder.Path + ")");
            foreach (ISearchFolder folder in rootFolder.Subfolders)
            {
                Console.WriteLine("  " + folder.Title + " (" + folder.Path + ")" + (folder.HasChildren ? ":" : ""));
                foreach (ISearchFolder child in folder.Subfolders)
                    Console.WriteLine("    " + child.Title + " (" + child.Path + ")");
            }

            // Without keywords, or when the content is unavailable, the run ends after the
            // listing.
            if (keywords.Count == 0 || !provider.IsAvailable)
                return;

            ISearchFolder scope = rootFolder;
            // The --in path names folders by title, separated by '/', starting below the root;
            // "Animals/Wild" steps into Animals and then into Wild, and First throws if a title is
            // not found.
            if (scopePath != null)
                foreach (string title in scopePath.Split('/'))
                    scope = scope.Subfolders.First(f => f.Title == title);

            // The last argument, 100, is the number of results to get.
            ISearch search = provider.NewSearch(scope, recursive, types, notTypes, includeFolders, 100);
            // Keywords are joined with single spaces, so the arguments wild cat become the query
            // "wild cat".
            search.Keywords = string.Join(" ", keywords);
            // Start runs the search in the background; WaitForCompletion blocks until it has
            // finished, so the results below are complete.
            search.Start();
            search.WaitForCompletion();
            Console.WriteLine("Search for " + search.Keywords + " in " + scope.Title + ":");
            foreach (ISearchResult result in search.Results)
                Console.WriteLine("  " + result.URI);
            // Progress is printed as the search left it.
            Console.WriteLine(search.Results.Count + " results, progress " + search.Progress);
        }
    }
}
