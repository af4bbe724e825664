/*
 * Declares asynchronous creation of a CustomerClip or a CustomerEdit through two overloads.
 */
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IEditorDataProvider
    {
        Task Create(CustomerClip clip);
        
        Task Create(CustomerEdit customerEdit);
    }
}
