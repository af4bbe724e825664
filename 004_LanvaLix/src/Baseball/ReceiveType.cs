/*
 * Lists how a ball or throw was received, with None at zero, base catch styles from 1 to 6, and
 * body or position descriptors from 7 to 18.
 */
namespace LanvaLix.Baseball
{
    public enum ReceiveType
    {
        None = 0,
        Standard = 1,
        Stretch = 2,
        Scoop = 3,
        Pick = 4,
        Jump = 5,
        Missed = 6,

        // Named by the data builders and converters of 077.
        Chest = 7,
        Diving = 8,
        Face = 9,
        Head = 10,
        Leaping = 11,
        Left = 12,
        OnKnees = 13,
        Proper = 14,
        Right = 15,
        Sliding = 16,
        Spinning = 17,
        Standing = 18
    }
}
