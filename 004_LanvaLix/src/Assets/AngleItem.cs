/*
 * Pairs an angle reference with an uploaded flag and its angle index.
 */
namespace LanvaLix.Assets
{
    public class AngleItem
    {
        public BasicMonikerRef Angle { get; set; }
        public bool Uploaded { get; set; }
        public int AngleIndex { get; set; }
    }     
}
