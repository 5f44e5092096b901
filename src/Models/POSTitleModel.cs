/*
 * A title entry with a name, an ID and an active flag.
 */
namespace StandalonePOS.Models
{
    public class POSTitleModel
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public bool IsActive { get; set; }
    }
}
