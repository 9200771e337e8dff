namespace RalnoRa.Framework
{
    /// <summary>
    /// One checkable entry in a multiple-choice message. Selected holds the starting state and is
    /// read back after the dialog closes.
    /// </summary>
    public class MessageMultipleOption
    {
        public MessageMultipleOption(int id, bool selected, string option)
        {
            Id = id;
            Selected = selected;
            Option = option;
        }


        /// <summary>
        /// Gets or sets the option id.
        /// </summary>
        /// <value>The option id.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the option selected.
        /// </summary>
        /// <value>The option selected.</value>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets or sets the option description.
        /// </summary>
        /// <value>The option description.</value>
        public string Option { get; set; }
    }
}
