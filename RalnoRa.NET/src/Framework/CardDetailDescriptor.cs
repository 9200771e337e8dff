using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Detail panel rendered from a data template, identified by a URI and a key.
    /// </summary>
    public class CardDetailDescriptor : DetailDescriptor
    {
        public CardDetailDescriptor(string bindingFieldName, string dataTemplateUri, string dataTemplateKey, string header = null)
            : base(bindingFieldName, header)
        {
            DataTemplateUri = dataTemplateUri;
            DataTemplateKey = dataTemplateKey;
        }

        /// <summary>
        /// Where the data template is (a resource dictionary URI).
        /// </summary>
        public string DataTemplateUri { get; set; }

        /// <summary>
        /// The key of the data template in that dictionary.
        /// </summary>
        public string DataTemplateKey { get; set; }


        /// <summary>
        /// Shallow copy only: reference fields are shared with the original.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        public override DetailDescriptorTypes DetailDescriptorType
        {
            get
            {
                return DetailDescriptorTypes.Card;
            }
        }

    }
}
