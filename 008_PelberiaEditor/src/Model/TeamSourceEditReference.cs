/*
 * Team-source edit reference with no members beyond its asset-backed base.
 */
using LanvaLix.Assets;

namespace Pelberia.Editor.Model;

public class TeamSourceEditReference : AssetEditReferenceBase
{
}
