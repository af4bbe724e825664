/*
 * One named value shown as an editor column, with its type as text.
 */
namespace LanvaLix.Editor
{
    public class EditorColumn
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
