/*
 * Balance entity row storing an amount with its account id, a hash, attribute text and created and
 * last-updated times; Id is an identity key.
 */
namespace DatabaseService
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class Balance
    {
        [Key]
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public string Hash { get; set; }
        public string AccountId { get; set; }
        public string Attributes { get; set; }
        public DateTime LastUpdated { get; set; }
        public DateTime Created { get; set; }
    }
}
