/*
 * Starts the in-memory host with the connector's modules and checks the results: the Find module
 * must replace only the default reindex rule, the assets module must end with exactly one folder
 * for its provider below the root, and the example program must print the expected full reindex of
 * a tree file.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Find.Cms;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;
using Obnetro.Optimizely.DamConnector;
using Obnetro.Optimizely.DamConnector.Find;
using System.Reflection;
using Xunit;

public class DamConnectorTests : IConfigurableModule, IReindexInformation
{
    [Fact]
    public void FindModuleReplacesOnlyTheDefaultRule()
    {
        var informations = InitializationEngine.Start([], this, new ObnetroFindInitialization()).GetServices<IReindexInformation>().ToList();
        Assert.IsType<ObnetroDescendentLinksOfRootPage>(informations[0]);
        // The test class registers its own rule after the default one, so index 1 shows that this
        // registration was kept.
        Assert.Same(this, informations[1]);
    }

    [Theory]
    [InlineData("content 2 1 Home")]
    [InlineData("content 5 1 obnetro-assets")]
    public void AssetsModuleRegistersItsProviderOnOneFolderBelowTheRoot(string tree)
    {
        var container = InitializationEngine.Start([tree], new ObnetroAssetsInitialization(), new ObnetroFindInitialization());
        var entryPoint = container.GetInstance<IContentProviderManager>().GetProvider("obnetro-assets").EntryPoint;
        var folders = container.GetInstance<IContentLoader>().GetChildren<ContentFolder>(ContentReference.RootPage, LanguageSelector.MasterLanguage());
        Assert.Equal(entryPoint, Assert.Single(folders, folder => folder.Name == "obnetro-assets").ContentLink);
    }

    [Fact]
    public void FullReindexSendsEachSiteThenTheRestWithoutSitesAndAssets()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Assembly.Load("example").EntryPoint.Invoke(null, [new[] { "site.txt" }]);
        Assert.Equal("Alpha [en sv]: 2 3 4\nBeta [en sv]: 5 6\n(none) [en sv]: 7 8\n", output.ToString());
    }

    void IConfigurableModule.ConfigureContainer(ServiceConfigurationContext context) => context.Services.AddSingleton<IReindexInformation>(this);

    void IInitializableModule.Initialize(InitializationEngine context) { }

    public IEnumerable<ReindexTarget> ReindexTargets => [];
}
