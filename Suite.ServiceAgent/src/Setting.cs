/*
 * Holds one parameter and value pair, both as strings.
 */
namespace Suite.ServiceAgent
{
    public class Setting
    {
        public long Id { get; set; }
        public string Parameter { get; set; }
        public string Value { get; set; }
    }
}
