/*
 * Lets an object expose a readable and writable enabled flag.
 */
namespace Pelberia.Controls.Interfaces;

public interface IWithIsEnabled
{
    bool IsEnabled { get; set; }
}
