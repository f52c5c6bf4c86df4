// Stand-in for the CMS packages (not served here): the members the add-on calls, in memory, and the host's start.
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Find.Cms;
using EPiServer.Framework;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Specialized;
using System.Globalization;

namespace EPiServer.Core
{
    /// <summary>
    /// Fixed at ID 1 in this stub, whereas in the CMS the root page reference is set from the
    /// installation when it starts.
    /// </summary>
    public record ContentReference(int ID) { public static readonly ContentReference RootPage = new(1); }
    public interface IContent { ContentReference ContentLink { get; set; } ContentReference ParentLink { get; set; } }
    public class ContentFolder : IContent { public ContentReference ContentLink { get; set; } public ContentReference ParentLink { get; set; } public string Name { get; set; } }
    public class LanguageSelector { public static LanguageSelector MasterLanguage() => new(); }
    public abstract class ContentProvider
    {
        public string Name;
        public ContentReference EntryPoint;
        public virtual void Initialize(string name, NameValueCollection config) => (Name, EntryPoint) = (name, new ContentReference(int.Parse(config["entryPoint"])));
    }
    public class ContentProviderMap : Dictionary<string, ContentProvider> { public void AddProvider(ContentProvider provider) => Add(provider.Name, provider); }
    public interface IContentProviderManager { ContentProviderMap ProviderMap { get; } ContentProvider GetProvider(string name); }
}

namespace EPiServer.DataAccess { public enum SaveAction { Publish } }

namespace EPiServer.Security { public enum AccessLevel { NoAccess } }

namespace EPiServer
{
    public interface IContentLoader { IEnumerable<T> GetChildren<T>(ContentReference link, LanguageSelector selector); IEnumerable<ContentReference> GetDescendents(ContentReference link); }
    public interface IContentRepository : IContentLoader { T GetDefault<T>(ContentReference parent) where T : IContent, new(); ContentReference Save(IContent content, SaveAction action, AccessLevel access); }
}

namespace EPiServer.DataAbstraction
{
    public class LanguageBranch { public CultureInfo Culture; public bool Enabled; }
    public interface ILanguageBranchRepository { IList<LanguageBranch> ListEnabled(); }
}

namespace EPiServer.Web
{
    public class SiteDefinition { public static readonly SiteDefinition Empty = new(); public string Name; public ContentReference StartPage; }
    public interface ISiteDefinitionRepository { IEnumerable<SiteDefinition> List(); }
}

namespace EPiServer.Find.Cms
{
    public interface IReindexInformation { IEnumerable<ReindexTarget> ReindexTargets { get; } }
    public class ReindexTarget { public IEnumerable<ContentReference> ContentLinks; public IEnumerable<CultureInfo> Languages; public SiteDefinition SiteDefinition; }
    /// <summary>
    /// Gives no targets in this stub, unlike Find, whose default rule lists the root page's
    /// descendants for reindexing.
    /// </summary>
    public class DescendentLinksOfRootPage : IReindexInformation { public IEnumerable<ReindexTarget> ReindexTargets => []; }
}

namespace EPiServer.Framework
{
    public interface IInitializableModule { void Initialize(Initialization.InitializationEngine context); }
    public class InitializableModuleAttribute : Attribute { }
    public class ModuleDependencyAttribute : Attribute { public ModuleDependencyAttribute(Type dependency) { } }
}

namespace EPiServer.ServiceLocation
{
    public interface IConfigurableModule : IInitializableModule { void ConfigureContainer(ServiceConfigurationContext context); }
    public class ServiceConfigurationEventArgs : EventArgs { }
    public class ServiceConfigurationContext
    {
        public IServiceCollection Services { get; } = new ServiceCollection();
        public event EventHandler<ServiceConfigurationEventArgs> ConfigurationComplete;
        internal void Complete() => ConfigurationComplete?.Invoke(this, new());
    }
    public static class ServiceLocator { public static IServiceProvider Current; }
    public static class ServiceExtensions
    {
        public static T GetInstance<T>(this IServiceProvider locator) => locator.GetRequiredService<T>();
        public static void Intercept<T>(this IServiceCollection services, Func<IServiceProvider, T, T> interceptor)
        {
            foreach (var original in services.Where(d => d.ServiceType == typeof(T)).ToList())
                services[services.IndexOf(original)] = new ServiceDescriptor(typeof(T), locator => interceptor(locator, (T)(original.ImplementationInstance
                    ?? original.ImplementationFactory?.Invoke(locator) ?? ActivatorUtilities.CreateInstance(locator, original.ImplementationType))), original.Lifetime);
        }
    }
}

namespace EPiServer.Framework.Initialization
{
    public class InitializationEngine
    {
        public static IServiceProvider Start(IEnumerable<string> tree, params IInitializableModule[] modules)
        {
            var database = new Database();
            foreach (var word in tree.Select(line => line.Split(' ')))
            {
                if (word[0] == "language") database.Languages.Add(new() { Culture = new(word[1]), Enabled = word.Length < 3 });
                if (word[0] == "content") database.Contents.Add(new ContentFolder { ContentLink = new(int.Parse(word[1])), ParentLink = new(int.Parse(word[2])), Name = word[3] });
                if (word[0] == "site") database.Sites.Add(new() { StartPage = new(int.Parse(word[1])), Name = word[2] });
            }
            var context = new ServiceConfigurationContext();
            foreach (var type in typeof(Database).GetInterfaces()) context.Services.AddSingleton(type, database);
            context.Services.AddSingleton<IReindexInformation, DescendentLinksOfRootPage>();
            foreach (var module in modules.OfType<IConfigurableModule>()) module.ConfigureContainer(context);
            context.Complete();
            var container = context.Services.BuildServiceProvider();
            ServiceLocator.Current = container;
            // Modules run in the order they are passed and each gets a new engine, since
            // ModuleDependency is never read here; the CMS engine orders modules by their declared
            // dependencies.
            foreach (var module in modules) module.Initialize(new());
            return container;
        }
    }

    class Database : IContentRepository, ILanguageBranchRepository, ISiteDefinitionRepository, IContentProviderManager
    {
        public List<IContent> Contents = [];
        public List<LanguageBranch> Languages = [];
        public List<SiteDefinition> Sites = [];
        public ContentProviderMap ProviderMap { get; } = new();
        public ContentProvider GetProvider(string name) => ProviderMap.GetValueOrDefault(name);
        /// <summary>
        /// The language selector is ignored here, unlike the CMS, which loads the children in the
        /// requested language.
        /// </summary>
        public IEnumerable<T> GetChildren<T>(ContentReference link, LanguageSelector selector) => Contents.Where(c => c.ParentLink == link).OfType<T>();
        public IEnumerable<ContentReference> GetDescendents(ContentReference link) => GetChildren<IContent>(link, null).SelectMany(c => GetDescendents(c.ContentLink).Prepend(c.ContentLink));
        public T GetDefault<T>(ContentReference parent) where T : IContent, new() => new() { ParentLink = parent };
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            Contents.Add(content);
            return content.ContentLink = new(Contents.Max(c => c.ContentLink?.ID ?? 1) + 1);
        }
        public IList<LanguageBranch> ListEnabled() => Languages.Where(l => l.Enabled).ToList();
        public IEnumerable<SiteDefinition> List() => Sites;
    }
}
