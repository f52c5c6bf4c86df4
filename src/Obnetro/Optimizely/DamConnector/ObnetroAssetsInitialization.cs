using System.Collections.Specialized;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Security;
using EPiServer.ServiceLocation;

namespace Obnetro.Optimizely.DamConnector;

/// <inheritdoc/>
[InitializableModule]
public class ObnetroAssetsInitialization : IInitializableModule
{
    /// <summary>
    /// Name of the asset content provider and of its entry point folder
    /// </summary>
    private const string ProviderName = "obnetro-assets";

    /// <inheritdoc />
    public void Initialize(InitializationEngine context)
    {
        var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
        // The CMS keeps content between starts: the folder of an earlier start is reused.
        var entryPoint = contentRepository.GetChildren<ContentFolder>(ContentReference.RootPage, LanguageSelector.MasterLanguage())
            .FirstOrDefault(folder => folder.Name == ProviderName)?.ContentLink;
        if (entryPoint == null)
        {
            var folder = contentRepository.GetDefault<ContentFolder>(ContentReference.RootPage);
            folder.Name = ProviderName;
            entryPoint = contentRepository.Save(folder, SaveAction.Publish, AccessLevel.NoAccess);
        }
        var provider = new ObnetroAssetsContentProvider();
        provider.Initialize(ProviderName, new NameValueCollection { { "entryPoint", entryPoint.ID.ToString() } });
        ServiceLocator.Current.GetInstance<IContentProviderManager>().ProviderMap.AddProvider(provider);
    }
}

/// <summary>
/// Content provider of the connector's assets
/// </summary>
public class ObnetroAssetsContentProvider : ContentProvider
{
}
