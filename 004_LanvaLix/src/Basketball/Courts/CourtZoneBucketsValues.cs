/*
 * One metric's average plus five min/max ranges, Bucket1 through Bucket5, each bound held by a
 * ValuesRange.
 */
namespace LanvaLix.Basketball.Courts
{
    public class CourtZoneBucketsValues<T>
    {
        public T Average { get; set; }

        public ValuesRange<T> Bucket1 { get; set; }

        public ValuesRange<T> Bucket2 { get; set; }

        public ValuesRange<T> Bucket3 { get; set; }

        public ValuesRange<T> Bucket4 { get; set; }

        public ValuesRange<T> Bucket5 { get; set; }
    }
}
