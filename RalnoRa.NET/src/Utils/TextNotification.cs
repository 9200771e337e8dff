using System;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Notification that can be used to alert the user with a textual message if desired.
    /// </summary>
    [Serializable]
    public class TextNotification : BaseNotification
    {
        #region Properties
        /// <summary>
        /// Content message length before collapsing text
        /// </summary>
        private Int32 showContenCounter = 100;
        /// <summary>
        /// Notification content when message is collpased
        /// </summary>
        public String ContentShort
        {
            get
            {
                // Throws if Description is null, which happens after the parameterless constructor
                // until Content is set.
                if (this.Description.Length > showContenCounter)
                {
                    return this.Description.Substring(0, showContenCounter) + " (...)";
                }
                else
                {
                    return Description;
                }
            }
        }

        /// <summary>
        /// Notification text content
        /// </summary>
        public String Content
        {
            get
            {
                return Description;
            }
            set
            {
                Description = value;
            }
        }

        /// <summary>
        /// Notification text image
        /// </summary>
        public MessageImage Image
        {
            get { return _image; }
            set { _image = value; }
        }
        private MessageImage _image = MessageImage.Information;

        /// <summary>
        /// Indicates that notification should show short content, used for text notifications
        /// </summary>
        public Boolean ShowShortContent { get; set; }

        /// <summary>
        /// Indicates that notification should show content, used for text notifications
        /// </summary>
        public Boolean ShowContent { get; set; }

        /// <summary>
        /// Indicates that notification should show see more button, used for text notifications
        /// </summary>
        public Boolean ShowSeeMoreButton { get; set; }

        /// <summary>
        /// Indicates that notification should show see less button, used for text notifications
        /// </summary>
        public Boolean ShowSeeLessButton { get; set; }

        /// <summary>
        /// Gets show mode action, used for text notifications
        /// </summary>
        public DelegateCommand<CommandParameter> ShowMoreAction
        {
            get { return _showModeAction; }
            set { _showModeAction = value; }
        }
        private DelegateCommand<CommandParameter> _showModeAction;
        #endregion

        /// <summary>
        /// Leaves ShowShortContent, ShowContent and the button flags false and ShowMoreAction null.
        /// </summary>
        public TextNotification()
        {
            //Empty constructor, required for deserialization
        }

        public TextNotification(String title, String content, MessageImage image) : this(title, content, image, false)
        {
        }

        public TextNotification(String title, String content, MessageImage image, Boolean isPersistent)
        {
            this.ShowShortContent = true;
            this.ShowContent = false;
            // The "see more" button is shown only when the content exceeds the 100-character
            // collapse limit. A null content throws here.
            this.ShowSeeMoreButton = content.Length > this.showContenCounter;
            this.ShowSeeLessButton = false;
            this.IsPersistent = isPersistent;
            this.Title = title;
            this.Description = content;
            this._image = image;

            // Switches between the short and full views. The two views and their buttons always
            // hold opposite states.
            this._showModeAction = new DelegateCommand<CommandParameter>("showMode", new Action<CommandParameter>((a) =>
            {
                this.ShowContent = !this.ShowContent;
                this.RaisePropertyChanged("ShowContent");

                this.ShowShortContent = !this.ShowShortContent;
                this.RaisePropertyChanged("ShowShortContent");

                this.ShowSeeMoreButton = this.ShowShortContent;
                this.RaisePropertyChanged("ShowSeeMoreButton");

                this.ShowSeeLessButton = this.ShowContent;
                this.RaisePropertyChanged("ShowSeeLessButton");
            }));
        }

        public override bool IsPersistent { get => base.IsPersistent; set => base.IsPersistent = value; }
    }
}
