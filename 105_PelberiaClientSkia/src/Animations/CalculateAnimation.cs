/*
 * Adds endpoints to an animation. While IsReverting is true, From and To read each other's stored
 * values, so a back-and-forth run walks the reversed pair without rewriting the fields.
 */
namespace Pelberia.Client.Skia.Animations
{
    public abstract class CalculateAnimation<T> : AnimationBase
    {
        private T _from;
        private T _to;

        public bool IsReset { get; set; }
        public bool IsRevert { get; set; }
        public bool IsReverting { get; protected set; }
        public T Target { get; set; }

        public T From
        {
            get => IsReverting ? _to : _from;
            set => _from = value;
        }

        public T To
        {
            get => IsReverting ? _from : _to;
            set => _to = value;
        }
    }
}
