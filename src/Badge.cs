/*
 * Badge entity row: an identity key, a badge number and a vend limit.
 */
namespace DatabaseService
{
    using System.ComponentModel.DataAnnotations;

    public class Badge
    {
        [Key]
        public int Id { get; set; }
        public string BadgeNum { get; set; }
        public int VendLimit { get; set; }
    }
}
