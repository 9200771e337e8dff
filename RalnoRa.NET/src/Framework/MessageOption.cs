namespace RalnoRa.Framework
{
    /// <summary>
    /// One choice in an options message. Option is the only value every constructor sets.
    /// </summary>
    public class MessageOption
    {
        public MessageOption(string icon, string option, string description, string helper = null) : this(option)
        {
            Icon = icon;
            Description = description;

            // A null or empty helper leaves Helper unset instead of storing an empty string.
            if (!string.IsNullOrEmpty(helper))
            {
                Helper = helper;
            }
        }

        public MessageOption(string option)
        {
            Option = option;
        }

        /// <summary>
        /// Gets or sets the user tag.
        /// </summary>
        /// <value>The user tag.</value>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets the option icon.
        /// </summary>
        /// <value>The option icon.</value>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the option text.
        /// </summary>
        /// <value>The option text.</value>
        public string Option { get; set; }

        /// <summary>
        /// Gets or sets the option description.
        /// </summary>
        /// <value>The option description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the option helper.
        /// </summary>
        /// <value>The option helper.</value>
        public string Helper { get; set; }
    }
}
