namespace DatabaseService
{
    /// <summary>
    /// Kinds of queued message. CreateNew stores the value as an int in Message.MessageType.
    /// </summary>
    public enum MessageTypes
    {
        EQUIPMENTALERT,
        EMAIL,
        RECEIPTEMAIL,
        RECEIPTSMS
    }
}
