/*
 * Config entity row holding two XML configuration strings, a Shared flag and a last-updated time,
 * with an identity key.
 */
namespace DatabaseService
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class Config
    {
        [Key]
        public int Id { get; set; }
        public bool Shared { get; set; }
        public string ConfigXml { get; set; }
        public string CreditConfigXml { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
