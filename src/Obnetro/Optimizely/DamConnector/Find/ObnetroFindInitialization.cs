/*
 * Swaps Find's default reindex information for ObnetroDescendentLinksOfRootPage, resolving its
 * four services from the container. The ModuleDependency attribute makes
 * ObnetroAssetsInitialization run before this module.
 */
using EPiServer.ServiceLocation;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Find.Cms;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Obnetro.Optimizely.DamConnector.Find;

/// <inheritdoc/>
[ModuleDependency(typeof(ObnetroAssetsInitialization))]
public class ObnetroFindInitialization : IConfigurableModule
{
    /// <inheritdoc />
    public void ConfigureContainer(ServiceConfigurationContext context)
    {
        // Interception waits for ConfigurationComplete, so registrations made by other modules are
        // already in place.
        context.ConfigurationComplete += (object _, ServiceConfigurationEventArgs _) =>
        {
            context.Services.Intercept<IReindexInformation>((locator, defaultReindexInformation) =>
            {
                // Only the stock DescendentLinksOfRootPage is replaced, and any other
                // implementation passes through.
                if (defaultReindexInformation is DescendentLinksOfRootPage)
                {
                    return new ObnetroDescendentLinksOfRootPage(
                       locator.GetInstance<IContentLoader>(),
                       locator.GetInstance<IContentProviderManager>(),
                       locator.GetInstance<ILanguageBranchRepository>(),
                       locator.GetInstance<ISiteDefinitionRepository>());
                }
                return defaultReindexInformation;
            });
        };
    }
    /// <inheritdoc />
    public void Initialize(InitializationEngine context)
    {
        
    }
    /// <inheritdoc />
    public void Uninitialize(InitializationEngine context)
    {
    }
}
