namespace RalnoRa.Entities.SMS
{
    /// <summary>
    /// What every answer of the SMS gateway carries: the result text, an error code with its
    /// description, and the message shown to the user for the code.
    /// </summary>
    public abstract class SmsBaseResponse
    {
        public abstract string Result { get; set; }
        public abstract int ErrorCode { get; set; }
        public abstract string ErrorDesc { get; set; }

        public abstract string GetErrorMessage();
    }
}
