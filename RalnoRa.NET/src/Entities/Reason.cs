/*
 * Describes a reason with optional free text, where a mandatory description also makes a
 * description allowed.
 */
namespace RalnoRa.Entities
{
    public class Reason
    {
        #region Fields

        private bool _canHaveDescription;
        #endregion

        #region Properties

        public string Id
        {
            get;
            set;
        }

        public string Motive
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Reads true when either flag is set: after CanHaveDescription = false and
        /// MandatoryDescription = true it still reads true, because the setter stores only its own
        /// flag.
        /// </summary>
        public bool CanHaveDescription
        {
            get
            {
                return _canHaveDescription || MandatoryDescription;
            }

            set
            {
                _canHaveDescription = value;
            }
        }

        public bool MandatoryDescription
        {
            get;
            set;
        }
        #endregion

        #region Construtor

        public Reason()
        {
        }
        #endregion
    }
}
