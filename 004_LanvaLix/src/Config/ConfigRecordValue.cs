/*
 * Generic pair of a string key and a typed value for a configuration record.
 */
namespace LanvaLix.Config {
    public class ConfigRecordValue<T> {
        public string Key { get; set; }
        public T Value { get; set; }
    }
}
