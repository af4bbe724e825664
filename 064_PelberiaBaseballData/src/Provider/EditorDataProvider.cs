/*
 * Creates clips and edits online only: both Create overloads forward to the wrapped web provider
 * through ExecuteOnlineOnly.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Editor;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class EditorDataProvider : OfflineSupportDataProviderBase, IEditorDataProvider
    {
        /// <summary>
        /// The only provider this class calls; no local provider or store is held.
        /// </summary>
        private readonly IEditorDataProvider _webProvider;

        public EditorDataProvider(IOfflineSupportDataProviderContext context, IEditorDataProvider webProvider) : base(context)
        {
            _webProvider = webProvider;
        }

        public Task Create(CustomerClip clip) => ExecuteOnlineOnly(() => _webProvider.Create(clip));

        public Task Create(CustomerEdit customerEdit) => ExecuteOnlineOnly(() => _webProvider.Create(customerEdit));
    }
}
