/*
 * Asset-backed edit reference that adds nothing to its base type.
 */
namespace Pelberia.Editor.Model;

public class CustomEditReference : AssetEditReferenceBase
{
}
