/*
 * Holds an XD360 account configuration as ten string properties and moves it to and from JSON for
 * the IConfig contract. Serialize writes every public property through Newtonsoft.Json, which
 * includes the read-only Id and SecondaryId. Deserialize parses the text into a temporary instance
 * and copies the ten data fields onto this one. This instance changes only when parsing succeeds
 * and yields a non-null object. Id is a constant and SecondaryId is empty, so every instance
 * reports the same identity.
 */
using System;
using System.Data.Common;

namespace RalnoRa.Entities.XD360
{
    /// <summary>
    /// A XD360Account
    /// </summary>

    public class XD360Account: IConfig

    {
        private  String _dataCriacao;
        private  String _modo;
        private  String _licenca;
        private  String _nomeCliente;
        private  String _password;
        private  String _versao;
        private  String _versaoPro;
        private  String _bd;
        private  String _pastaDeMedia;
        private  String _url;

        public String dataCriacao
        {
            get { return _dataCriacao; }
            set { _dataCriacao = value; }
        }

        public String modo
        {
            get { return _modo; }
            set { _modo = value; }
        }
        public String licenca
        {
            get { return _licenca; }
            set { _licenca = value; }
        }
        public String nomeCliente
        {
            get { return _nomeCliente; }
            set { _nomeCliente = value; }
        }
        public String password
        {
            get { return _password; }
            set { _password = value; }
        }
        public String versao
        {
            get { return _versao; }
            set { _versao = value; }
        }
        public String versaoPro
        {
            get { return _versaoPro; }
            set { _versaoPro = value; }
        }
        public String bd
        {
            get { return _bd; }
            set { _bd = value; }
        }
        public String pastaDeMedia
        {
            get { return _pastaDeMedia; }
            set { _pastaDeMedia = value; }
        }
        public String url
        {
            get { return _url; }
            set { _url = value; }
        }
        public string Serialize()
        {
            if(this != null)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            return "";
        }
        /// <summary>
        /// Returns true after copying all fields. It returns false and leaves this instance
        /// untouched when parsing throws or yields null, for example on the JSON literal null.
        /// </summary>
        public bool Deserialize(String objectString)
        {
            XD360Account newObject;
            try
            {
                newObject = Newtonsoft.Json.JsonConvert.DeserializeObject<XD360Account>(objectString);
            } catch(Exception)
            {
                return false;
            }
            if(newObject != null)
            {
                // Copies field by field, so fields missing from the JSON overwrite the current
                // values with null. For example, {"url":"x"} sets url to x and leaves the other
                // nine fields null.
                this.dataCriacao = newObject.dataCriacao;
                this.modo = newObject.modo;
                this.licenca = newObject.licenca;
                this.nomeCliente = newObject.nomeCliente;
                this.password = newObject.password;
                this.versao = newObject.versao;
                this.versaoPro = newObject.versaoPro;
                this.bd = newObject.bd;
                this.pastaDeMedia = newObject.pastaDeMedia;
                this.url = newObject.url;
                return true;
            } else
            {
                return false;
            }
        }
        /// <summary>
        /// Fixed text that does not depend on the account's contents.
        /// </summary>
        public String Id
        {
            get {
                return "XD360ACCOUNT";
            }
        }
        public string SecondaryId
        {
            get
            {
                return "";
            }
        }
    }
}
