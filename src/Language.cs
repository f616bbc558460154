/*
 * Translation row keyed by the pair Key and Code, so one Key holds one Value per Code.
 */
namespace DatabaseService
{
    using System.ComponentModel.DataAnnotations;

    public class Language
    {
        [Key]
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool Override { get; set; }
        [Key]
        public string Code { get; set; }
    }
}
