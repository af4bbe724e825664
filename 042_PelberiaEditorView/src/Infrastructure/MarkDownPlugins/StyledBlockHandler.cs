/*
 * Renders a named container block's text as Markdown inside a Border tagged with the block name as
 * a style class, letting styles target each block kind.
 */
extern alias MdAv;
using MdAv::Markdown.Avalonia;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Infrastructure.MarkDownPlugins
{
    public class StyledBlockHandler : IContainerBlockHandler
    {
        public Border ProvideControl(string assetPathRoot, string blockName, string lines)
        {
            var innerControl = (new MdAv::Markdown.Avalonia.Markdown()).Transform(lines);
            var border = new Border();
            border.Classes.Add(blockName);
            border.Child = innerControl;

            return border;
        }
    }
}
