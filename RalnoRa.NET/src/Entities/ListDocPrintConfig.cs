/*
 * Keeps a list of DocPrintConfig entries under the fixed Id "ListDocPrintConfig", with a
 * SecondaryId that callers supply through SetSecundaryId. Serialize writes the object as JSON.
 * Deserialize reads the JSON into a temporary instance, then copies the list and secondary id
 * across. SecondaryId has no setter, so JSON never fills it, and the secondary id must be set on
 * the instance itself.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Framework;


namespace RalnoRa.Entities
{
    public class ListDocPrintConfig : IConfig
    {
        private System.Collections.Generic.List<DocPrintConfig> _listPrintConfig;

        /// <summary>
        /// Backs SecondaryId. Only SetSecundaryId and Deserialize write it, and it is null until
        /// one of them does.
        /// </summary>
        private string _secundaryId;

        public ListDocPrintConfig()
        {
            _listPrintConfig = new System.Collections.Generic.List<DocPrintConfig>();
        }

        #region Properties

        public System.Collections.Generic.List<DocPrintConfig> ListPrintConfig
        {
            get { return _listPrintConfig; }
            set { _listPrintConfig = value; }
        }

        public void SetSecundaryId(string secundaryId)
        {
            _secundaryId = secundaryId;
        }

        #endregion

        #region IConfig Members


        public string Id
        {
            get { return "ListDocPrintConfig"; }
        }

        public string SecondaryId
        {
            get { return _secundaryId; }
        }

        public string Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);
            }

            return "";

        }

        /// <summary>
        /// On a parse error or a null result, returns false and leaves the instance unchanged. A
        /// missing or null list in the JSON becomes a fresh empty list, so ListPrintConfig is
        /// non-null after any successful call.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            ListDocPrintConfig docPrintConfig;
            try
            {
                docPrintConfig = JsonConvert.DeserializeObject<ListDocPrintConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (docPrintConfig != null)
            {
                if (docPrintConfig.ListPrintConfig != null)
                {
                    ListPrintConfig = docPrintConfig.ListPrintConfig;
                }
                else
                {
                    ListPrintConfig = new System.Collections.Generic.List<DocPrintConfig>();
                }

                // The temporary's SecondaryId comes from its own field, which JSON cannot fill, so
                // the null-coalescing keeps the current value.
                _secundaryId = docPrintConfig.SecondaryId ?? _secundaryId;

                return true;
            }

            return false;

        }

        #endregion
    }
}
