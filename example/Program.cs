// The start: plays the CMS on a tree file and prints what a full reindex sends.
using EPiServer.Find.Cms;
using EPiServer.Framework.Initialization;
using Microsoft.Extensions.DependencyInjection;
using Obnetro.Optimizely.DamConnector;
using Obnetro.Optimizely.DamConnector.Find;

var container = InitializationEngine.Start(File.ReadLines(args[0]), new ObnetroAssetsInitialization(), new ObnetroFindInitialization());
foreach (var reindexInformation in container.GetServices<IReindexInformation>())
    foreach (var target in reindexInformation.ReindexTargets)
        Console.WriteLine($"{target.SiteDefinition.Name ?? "(none)"} [{string.Join(" ", target.Languages)}]: {string.Join(" ", target.ContentLinks.Select(c => c.ID))}");
