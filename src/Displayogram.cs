/*
 * Displayogram and its selections: a schedule with Days, start and end times and a Default flag,
 * owning rows that place a product code, with an alternate name, at a row and position. Selections
 * are deleted with their Displayogram, as set in OnModelCreating.
 */
namespace DatabaseService
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class Displayogram
    {
        [Key]
        public int Id { get; set; }
        public string Days { get; set; }
        public bool Default { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        public List<DisplayogramSelection> Selections { get; set; }
    }

    public class DisplayogramSelection
    {
        [Key]
        public int Id { get; set; }
        [ForeignKey("Displayogram")]
        public int DisplayogramId { get; set; }
        public Displayogram Displayogram { get; set; }
        public string AlternateName { get; set; }
        public string ProductCode { get; set; }
        public int Row { get; set; }
        public int Position { get; set; }
    }
}
