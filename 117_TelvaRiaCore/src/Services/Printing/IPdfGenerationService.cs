using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Printing;

public interface IPdfGenerationService<in TArgs>
{
    /// <summary>
    /// Saves report to PDF
    /// </summary>
    Task<bool> SaveToPdf(string title, TArgs args, string path);
}
