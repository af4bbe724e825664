/*
 * Keeps the tag hierarchies and calculated node definitions for the signed-in user's default
 * sport, loading them lazily from a sport-specific XML file or from a default one. Each time the
 * user context raises Loaded, both lazy values are replaced, so the next read loads again. Until
 * the first replacement has run on the thread pool, readers get empty results. Lookups find a
 * hierarchy by name and then a tag by exact name, depth first, building a parent chain for the
 * match. A missing tag can be added in memory to a known hierarchy, under an id hashed from its
 * name.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Extensions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.Tagging
{
    public partial class TagHierarchyRepository : ITagHierarchyRepository
    {
        /// <summary>
        /// Replaced rather than changed on each user change, and null until the first OnUserChanged
        /// run has assigned it.
        /// </summary>
        public Lazy<TagHierarchy[]> Hierarchies { get; private set; }
        public Lazy<CalculatedNodeDefinition[]> CalculatedNodes { get; private set; }

        private readonly IUserContext _user;

        /// <summary>
        /// Maps a sport id to its hierarchy file; a sport not listed here loads
        /// DefaultTagHierarchy.xml.
        /// </summary>
        private readonly Dictionary<string, string> _sportHierarchyFiles = new()
        {
            { "570aaedc46c5d11de0f8c0bc", @"BasketballTagHierarchy.xml" }
        };

        public TagHierarchyRepository(IUserContext user)
        {
            _user = user;
            // Subscribing before the first load means every later Loaded event also resets both
            // caches; the first load is queued on the thread pool, so Get may briefly see null
            // properties.
            _user.Loaded += OnUserChanged;
            Task.Run(OnUserChanged);
        }

        public IEnumerable<TagHierarchy> Get()
        {
            // Null only before the constructor's background task has set the Lazy; callers then
            // get an empty sequence instead of an exception.
            if (Hierarchies is null)
            {
                return new List<TagHierarchy>();
            }

            return Hierarchies.Value;
        }

        public IEnumerable<TagDefinition> Get(string hierarchyId)
        {
            return Get().Where(h => h.Id == hierarchyId).SelectMany(h => h.Tags.Flatten());
        }

        public HierarchyModel GetTagNodeByConvention(string hierarchyName, string tagName = null)
        {
            IEnumerable<TagHierarchy> hierarchys = Get();

            HierarchyModel? result = GetTagNodeByConvention(hierarchys, hierarchyName, tagName);
            // A found hierarchy is enough when no tag was asked for; when a tag name was given,
            // the result is dropped unless that tag was found too.
            if (result is not null && (string.IsNullOrEmpty(tagName) || result.Node is not null))
            {
                return result;
            }

            return null;
        }

        public HierarchyModel GetOrAddSportTagNodeByConvention(string hierarchyName, string tagName)
        {
            HierarchyModel foundNode = GetTagNodeByConvention(hierarchyName, tagName);
            if (foundNode?.Node is not null)
            {
                return foundNode;
            }

            // Path 2: hierarchy + tag name — add a new TagDefinition for this sport if the hierarchy is known and the tag is absent.
            TagHierarchy hierarchy = Get().FirstOrDefault(h => h.Name == hierarchyName);
            if (hierarchy is null)
            {
                return null;
            }

            // The id is the SHA-256 hex of the tag name, so adding the same name twice gives the
            // same id. The tag joins the hierarchy's top-level list and the returned node has no
            // Parent. The change lives only in the current Lazy value and is gone once a user
            // change replaces the caches.
            var newTag = new TagDefinition(GetHash(tagName), hierarchy.Id, null, tagName, 0);
            hierarchy.Tags = hierarchy.Tags.Concat(new[] { newTag });

            foundNode = new HierarchyModel
            {
                HierarchyId = hierarchy.Id,
                Node = new HierarchyModel.HierarchyNodeModel { Id = newTag.Id, Name = newTag.Name }
            };
            return foundNode;
        }

        /// <summary>
        /// Finds the hierarchy by name and, when a tag name is given, the first tag of that name at
        /// any depth, with its parents chained upward.
        /// </summary>
        private static HierarchyModel? GetTagNodeByConvention(IEnumerable<TagHierarchy> hierarchies, string hierarchyName, string? tagName)
        {
            var hierarchy = hierarchies.FirstOrDefault(h => h.Name == hierarchyName);
            if (hierarchy is null)
            {
                return null;
            }

            return new HierarchyModel
            {
                HierarchyId = hierarchy.Id,
                Node = string.IsNullOrEmpty(tagName) ? null : FindNode(hierarchy.Tags, tagName, null)
            };
        }

        /// <summary>
        /// Searches depth first, pre-order: each tag's node is built with the current parent before
        /// its children are searched, so a match comes back with its ancestors linked through
        /// Parent. For A holding B holding C, searching C returns C with Parent B, whose Parent is
        /// A, whose Parent is null. A null Tags list counts as empty, and names must match exactly,
        /// case included.
        /// </summary>
        private static HierarchyModel.HierarchyNodeModel? FindNode(IEnumerable<TagDefinition>? tags, string tagName, HierarchyModel.HierarchyNodeModel? parent)
        {
            foreach (var tag in tags ?? [])
            {
                var node = new HierarchyModel.HierarchyNodeModel { Id = tag.Id, Name = tag.Name, Parent = parent };
                if (tag.Name == tagName)
                {
                    return node;
                }

                var found = FindNode(tag.Tags, tagName, node);
                if (found is not null)
                {
                    return found;
                }
            }

            return null;
        }

        public CalculatedNodeDefinition[] GetCalculatedNodes()
        {
            if (CalculatedNodes is null)
            {
                return new CalculatedNodeDefinition[0];
            }
            return CalculatedNodes.Value;
        }

        private (TagHierarchy[] tagHierarchies, CalculatedNodeDefinition[] calculatedNodes) LoadHierarchies()
        {
            var currentSportId = _user?.Current?.DefaultSport?.Id;

            // Without an authenticated user and a default sport there is nothing to load, so both
            // results are empty arrays.
            if (_user is null || !_user.IsAuthenticated || currentSportId is null)
            {
                return (new TagHierarchy[0], new CalculatedNodeDefinition[0]);
            }

            return TagHierarchyFileLoader.LoadHierarchy(_sportHierarchyFiles.ContainsKey(currentSportId) ? _sportHierarchyFiles[currentSportId] : @"DefaultTagHierarchy.xml");
        }

        private void OnUserChanged()
        {
            // Each Lazy calls LoadHierarchies on its own, so the file is loaded once per property
            // and each keeps only its half of the tuple.
            Hierarchies = new Lazy<TagHierarchy[]>(() =>
            {
                (TagHierarchy[] tagHierarchies, CalculatedNodeDefinition[] calculatedNodes) = LoadHierarchies();

                return tagHierarchies;
            });
            CalculatedNodes = new Lazy<CalculatedNodeDefinition[]>(() =>
            {
                (TagHierarchy[] tagHierarchies, CalculatedNodeDefinition[] calculatedNodes) = LoadHierarchies();

                return calculatedNodes;
            });
        }

        private static string GetHash(string input)
        {
            using var sha256 = SHA256.Create();
            var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));

            var builder = new StringBuilder();
            foreach (var b in hashBytes)
            {
                // The format x2 gives two lowercase hex digits per byte, so the 32-byte digest
                // becomes a 64-character id.
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
