/*
 * Bill entity row recording a denomination accepted in a transaction; CollectionDate and
 * ProcessedDate stay null until set, and GetLastCollection reads the newest CollectionDate.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DatabaseService
{
    public class Bill
    {
        [Key]
        public int Id { get; set; }
        public DateTime AcceptedDate { get; set; }
        public string TransactionId { get; set; }
        public decimal Denomination { get; set; }
        public DateTime? CollectionDate { get; set; }
        public DateTime? ProcessedDate { get; set; }
    }
}
