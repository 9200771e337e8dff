/*
 * Pairs an integer flow value with its description text; the parameterless constructor leaves them
 * at 0 and null, and the second constructor sets both.
 */
namespace RalnoRa.Entities
{
    public class FlowBE
    {
        private int flowValue;
        private string flowDescription;

        public int FlowValue
        {
            get
            {
                return flowValue;
            }

            set
            {
                flowValue = value;
            }
        }

        public string FlowDescription
        {
            get
            {
                return flowDescription;
            }

            set
            {
                flowDescription = value;
            }
        }

        public FlowBE()
        {

        }

        /// <summary>
        /// Assigns through the properties, whose setters only store the value, so the result equals
        /// setting the fields directly.
        /// </summary>
        public FlowBE(int _value, string _description)
        {
            FlowValue = _value;
            FlowDescription = _description;
        }
    }
}
