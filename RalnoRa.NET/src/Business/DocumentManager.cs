using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Classe de detalhe de documento.
    /// </summary>
    public class DocumentDetailManager : BindableBase
    {
        /// <summary>
        /// Construtor.
        /// </summary>
        public DocumentDetailManager()
        {
        }
    }

    /// <summary>
    /// Classe para criar um documento
    /// </summary>
    public abstract class DocumentManager : BindableBase
    {
        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="docType">Tipo de documento.</param>
        public DocumentManager(EDocumentType docType)
        {
            this._docType = docType;
        }

        /// <summary>
        /// Define o tipo do documento.
        /// </summary>
        /// <param name="type">Número de tipo.</param>
        public abstract bool SetType(int type);

        /// <summary>
        /// Define a série do documento.
        /// </summary>
        /// <param name="series">Número de série.</param>
        public abstract bool SetSeries(int series);

        /// <summary>
        /// Define o número do documento.
        /// </summary>
        /// <param name="number">Número de documento.</param>
        public abstract bool SetNumber(int number);

        /// <summary>
        /// Define a conta do documento.
        /// </summary>
        /// <param name="account">Objeto de conta.</param>
        public abstract bool SetAccount(Account account);

        /// <summary>
        /// Inicializa o documento.
        /// </summary>
        public abstract bool Init();

        /// <summary>
        /// Faz os cálculos de totais deste documento.
        /// </summary>
        public abstract void Calculate();

        /// <summary>
        /// Valida o documento.
        /// </summary>
        public abstract bool Validate();

        /// <summary>
        /// Grava o documento.
        /// </summary>
        public abstract bool Save();

        /// <summary>
        /// Devolve o próximo número de documento para o tipo e série indicados.
        /// </summary>
        /// <return>Número do Documento.</return>
        public abstract int GetNextNumber(int type, int series, out DateTime createDate);

        /// <summary>
        /// Devolve a chave de documento por defeito para a natureza indicada.
        /// </summary>
        /// <param name="natureId">String de chave da natureza.</param>
        /// <returns>Chave do documento.</returns>
        public DocumentPrimaryKey GetDefaultDocumentKey(string natureId)
        {
            DocumentPrimaryKey key = new DocumentPrimaryKey();

            UserBE user = SystemSettings.CurrentUser;
            // When no user is logged in, the user is loaded by the global employee number; a
            // failed load is logged and the default falls back to terminal or first-of-kind type.
            if (user == null)
            {
                try
                {
                    UserProvider provider = new UserProvider();
                    user = provider.Get(GlobalVars.GlobalEmployeeNumber);
                }
                catch (Exception ex)
                {
                    Utils.Log.Write(ex);
                }
            }

            key.Series = this.GetDefaultSerie();

            // Order of precedence: the user's default type, then the terminal's default (sales
            // documents only), then the first configured type of this document kind.
            if (user != null && user.DefaultDocumentTypeId != 0)
            {
                key.Type = user.DefaultDocumentTypeId;
            }
            else if (
                Utils.IniFile.TerminalConfiguration.DefaultDocumentTypeId != 0 && this._docType == EDocumentType.Sales
            )
            {
                key.Type = Utils.IniFile.TerminalConfiguration.DefaultDocumentTypeId;
            }
            else
            {
                //
                // retorna o 1o tipo do documento deste tipo.
                //
                XConfigDocumentsTypesBE type = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(
                    x => x.DocumentType == (int)this._docType
                );
                // With no configured type of this kind, Type stays at its initial value.
                if (type != null)
                {
                    key.Type = type.Id;
                }
            }

            // With a nature, the type chosen above is kept only if some type of that nature has
            // the same Id; otherwise the first active type of the nature wins.
            if (!string.IsNullOrEmpty(natureId))
            {
                int firstTypeFound = 0;
                bool foundUserType = false;

                foreach (XConfigDocumentsTypesBE type in GlobalVars.GlobalListXConfigDocumentsTypes)
                {
                    if (type.InvoiceType.Equals(natureId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //
                        // Atribui o 1o Tipo
                        //
                        if (firstTypeFound == 0)
                        {
                            // Only the first matching type is considered for the fallback: if it
                            // is inactive, later active matches are not taken, since
                            // firstTypeFound is tested before the Inactive check.
                            if (!type.Inactive)
                            {
                                firstTypeFound = type.Id;
                            }
                        }

                        // A match on an inactive type still keeps the chosen type, because this
                        // check ignores Inactive.
                        if (type.Id == key.Type)
                        {
                            foundUserType = true;
                            break;
                        }
                    }
                }

                //
                // Utilizador nao tem nenhum tipo de documento associado a natureza
                //
                if (!foundUserType)
                {
                    // If the nature matches no active type, firstTypeFound stays 0 and the key
                    // type becomes 0 even when a user, terminal or first-of-kind type was found
                    // above.
                    key.Type = firstTypeFound;
                }
            }

            // The number is taken after series and type are final, since it depends on both;
            // createDate is discarded here.
            key.Number = this.GetNextNumber(key.Type, key.Series, out var createDate);

            return key;
        }

        /// <summary>
        /// Devolve a chave de documento por defeito para a natureza indicada.
        /// </summary>
        /// <param name="Nature">Natureza do documento.</param>
        /// <returns>Chave do documento.</returns>
        public DocumentPrimaryKey GetDefaultDocumentKey(DocumentNature Nature = null)
        {
            if (Nature != null)
            {
                return GetDefaultDocumentKey(Nature.KeyId);
            }
            else
            {
                // An empty nature id skips the nature filter, so the key comes from user, terminal
                // or first-of-kind rules.
                return GetDefaultDocumentKey("");
            }
        }

        /// <summary>
        /// Devolve a chave de documento de stock por defeito para o fluxo indicado.
        /// </summary>
        /// <param name="stockFlow">Fluxo de stock.</param>
        /// <returns>Chave do documento.</returns>
        public DocumentPrimaryKey GetDefaultDocumentKey(StockFlow stockFlow)
        {
            XConfigDocumentsTypesBE type = null;

            // StockFlow.None means any stock type; otherwise the first stock type with that exact
            // flow is used.
            if (stockFlow != StockFlow.None)
            {
                type = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(
                    x => x.DocumentType == (int)EDocumentType.Stock && x.StockFlow == (int)stockFlow
                );
            }
            else
            {
                type = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(
                    x => x.DocumentType == (int)EDocumentType.Stock
                );
            }

            if (type != null)
            {
                return this.GetDefaultDocumentKey(type.Id, out var createDate);
            }
            else
            {
                // With no matching stock type, falls back to the general rules, which may pick a
                // user or terminal type that is not a stock type.
                return GetDefaultDocumentKey("");
            }
        }

        /// <summary>
        /// Devolve a chave de documento por defeito para o tipo indicado.
        /// </summary>
        /// <param name="type">Tipo de Documento.</param>
        /// <param name="createDate">Data de criação.</param>
        /// <returns>Chave do Documento.</returns>
        protected DocumentPrimaryKey GetDefaultDocumentKey(int type, out DateTime createDate)
        {
            DocumentPrimaryKey key = new DocumentPrimaryKey();

            // The user loaded here does not affect the key; a load failure is only logged.
            UserBE user = new UserBE();
            try
            {
                if (SystemSettings.CurrentUser != null)
                {
                    user = SystemSettings.CurrentUser.Clone();
                }
                else
                {
                    UserProvider provider = new UserProvider();
                    user = provider.Get(GlobalVars.GlobalEmployeeNumber);
                }
            }
            catch (Exception ex)
            {
                Utils.Log.Write(ex);
            }

            key.Series = this.GetDefaultSerie();
            // The given type is used as is, without checking nature, user or inactive state.
            key.Type = type;
            key.Number = this.GetNextNumber(key.Type, key.Series, out createDate);

            return key;
        }

        /// <summary>
        /// Tipo de documento.
        /// </summary>
        public EDocumentType DocType
        {
            get { return this._docType; }
        }

        /// <summary>
        /// Devolve serie por defeito do posto atual
        /// </summary>
        public int GetDefaultSerie()
        {
            // Series comes from the terminal configuration, or the offline series when offline; 0
            // in either maps to series 1. Example: offline with OfflineSerieId 0 returns 1 even if
            // DefaultSerieId is 5.
            int GDefaultSerie = 1;

            GDefaultSerie = Utils.IniFile.TerminalConfiguration.DefaultSerieId;

            if (Utils.GlobalVars.IsOffline)
            {
                GDefaultSerie = Utils.IniFile.TerminalConfiguration.OfflineSerieId;
            }

            if (GDefaultSerie == 0)
            {
                GDefaultSerie = 1;
            }

            return GDefaultSerie;
        }

        #region Item Auto Creation Settings

        /// <summary>
        /// Verifica se a auto criação de artigos está activa
        /// </summary>
        public bool AllowItemAutoCreation
        {
            get
            {
                // Auto-creation applies only to stock and purchase documents, and needs the
                // setting active and a model item set; an empty model Guid turns it off.
                if (_docType == EDocumentType.Stock || _docType == EDocumentType.Purchase)
                {
                    if (GlobalVars.GlobalXConfigBE.OtherConfigurations.ItemAutoCreationSettings.Active)
                    {
                        return GlobalVars.GlobalXConfigBE.OtherConfigurations.ItemAutoCreationSettings.ItemModelGuid
                            != Guid.Empty;
                    }
                }

                return false;
            }
        }

        #endregion Item Auto Creation Settings

        #region Private Members

        /// <summary>
        /// Tipo de documento.
        /// </summary>
        private EDocumentType _docType;

        #endregion Private Members
    }
}
