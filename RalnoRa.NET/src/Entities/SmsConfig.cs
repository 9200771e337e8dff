namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// SMS sending settings: the sender name shown to the receiver.
    /// </summary>
    public class SmsConfig
    {
        public string AlfaSender { get; set; }
    }
}
