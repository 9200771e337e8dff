/*
 * Icon codes where synonyms share a value; for example, Hand, Stop and Error are all 16.
 */
namespace RalnoRa.Framework
{
    public enum MessageImage
    {
        None = 0,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64,
    }
}
