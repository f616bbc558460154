/*
 * Cached binary file keyed by a string Id; LastAccessed decides the monthly purge run at database
 * start.
 */
namespace DatabaseService
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class DataFile
    {
        [Key]
        public string Id { get; set; }
        public byte[] Data { get; set; }
        public DateTime LastAccessed { get; set; }
        public DateTime Created { get; set; }
    }
}
