/*
 * Message row written by MessageExtension.CreateNew; MessageType holds the MessageTypes value as
 * an int, Sale holds sale JSON, and ProcessedDate stays null when the row is written.
 */
namespace DatabaseService
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class Message
    {
        [Key]
        public int Id { get; set; }
        public DateTime MessageTime { get; set; }
        public int MessageType { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Attachments { get; set; }
        [Column(TypeName = "json")]
        public string Sale { get; set; }
        public DateTime? ProcessedDate { get; set; }
    }
}
