namespace RalnoRa.Entities
{
    /// <summary>
    /// A single text printed through a layout, read there as [$Value].
    /// </summary>
    public class MessageLine
    {
        public string Value { get; set; }
    }
}
