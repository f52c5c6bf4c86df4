/*
 * Builds the reindex targets for the Find indexing job: one target per site, holding its start
 * page and every descendant in all enabled languages, then one last target with no site for
 * content under the root page that belongs to no site. The site start pages and the entry point of
 * the "obnetro-assets" content provider form an ignore set, so their subtrees are left out of that
 * last target. The sequences are lazy: the content tree is only walked when the job enumerates a
 * target's ContentLinks.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.DataAbstraction;
using EPiServer;
using EPiServer.Core;
using EPiServer.Find.Cms;
using EPiServer.ServiceLocation;
using EPiServer.Web;

namespace Obnetro.Optimizely.DamConnector.Find;

/// <inheritdoc />
public class ObnetroDescendentLinksOfRootPage : IReindexInformation
{
    public ObnetroDescendentLinksOfRootPage(
        IContentLoader contentLoader,
        IContentProviderManager contentProviderManager,
        ILanguageBranchRepository languageBranchRepository,
        ISiteDefinitionRepository siteDefinitionRepository
    )
    {
        _contentLoader = contentLoader;
        _contentProviderManager = contentProviderManager;
        _languageBranchRepository = languageBranchRepository;
        _siteDefinitionRepository = siteDefinitionRepository;
    }

    private readonly IContentLoader _contentLoader;

    private readonly IContentProviderManager _contentProviderManager;

    private readonly ILanguageBranchRepository _languageBranchRepository;

    private readonly ISiteDefinitionRepository _siteDefinitionRepository;

    /// <summary>
    /// Gets descendents as enumerable sequence ignoring the ones in ignoreList
    /// </summary>
    /// <param name="ignoreList">sub-trees below the root to leave out of the descendents, such as site-owned content</param>
    /// <returns>enumerable sequence of found descendents</returns>
    private IEnumerable<ContentReference> GetDescendents(HashSet<ContentReference> ignoreList)
    {
        // The ignore check covers only direct children of Root, loaded in the master language.
        // Deeper content is yielded as part of its parent's subtree.
        foreach (var child in _contentLoader.GetChildren<IContent>(Root, LanguageSelector.MasterLanguage()).Select(c => c.ContentLink))
        {
            if (!ignoreList.Contains(child))
            {
                yield return child;
                // Descendants of the child, not the child itself, are returned here, which is why
                // the child is yielded just before.
                foreach (var item in _contentLoader.GetDescendents(child))
                {
                    yield return item;
                }
            }
        }
    }

    /// <summary>
    /// Gets all the roots of content to reindex
    /// </summary>
    /// <returns>enumerable sequence of reindex targets for each root of content</returns>
    public IEnumerable<ReindexTarget> ReindexTargets
    {
        get
        {

            // Sites are materialized once because the list is read twice, for the ignore set and
            // for the per-site loop.
            var sites = _siteDefinitionRepository.List().ToList();
            var siteOwnedContentRoots = new HashSet<ContentReference>(sites.SelectMany(s => new[] { s.StartPage }));
            // All targets share this one list of enabled cultures.
            var languages = _languageBranchRepository.ListEnabled().Select(x => x.Culture).ToList();
            foreach (var site in sites)
            {
                // The start page is added in front because GetDescendents returns only content
                // below it.
                var contentLinks = new[] { site.StartPage }.Concat(_contentLoader.GetDescendents(site.StartPage));
                yield return new ReindexTarget { ContentLinks = contentLinks, Languages = languages, SiteDefinition = site };

            }
            // The asset provider's root is added only after the site loop, since the set matters
            // only for the final target.
            siteOwnedContentRoots.Add(_contentProviderManager.GetProvider("obnetro-assets").EntryPoint);
            // SiteDefinition.Empty marks this target as not tied to any site.
            yield return new ReindexTarget { ContentLinks = GetDescendents(siteOwnedContentRoots), Languages = languages, SiteDefinition = SiteDefinition.Empty };
        }
    }

    /// <summary>
    /// Content root
    /// </summary>
    public ContentReference Root
    {
        get { return ContentReference.RootPage; }
    }
}
