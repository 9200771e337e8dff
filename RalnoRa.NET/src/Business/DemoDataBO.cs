/*
 * Builds the lists of labels a user picks from when setting up a database: first the business
 * models (fiscal systems) on offer, then the starting databases for one chosen model. The model
 * list depends only on the licence's client country code, and the database list depends on the
 * licensed program type and the model passed in. GetInstance lazily creates one shared object on
 * first call and returns it afterwards. At construction the configured database type fixes the
 * insert-with-ignore keyword that the object keeps for its lifetime.
 */
using System.Collections.Generic;
using RalnoRa.License;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public partial class DemoDataBO
    {
        /// <summary>
        /// Evaluated once per instance from the global configuration, so a later change to
        /// IniFile.DbType does not affect an object that already exists. Field initializers run
        /// before the constructor body, which is why the constructor can read this value.
        /// </summary>
        private readonly bool _isMySQL = IniFile.DbType == (int)IniFile.DatabaseType.MySQL;
        /// <summary>
        /// Holds "INSERT IGNORE" for MySQL and "INSERT OR IGNORE" for any other configured type.
        /// Both forms skip a row that would break a unique constraint instead of failing the
        /// statement.
        /// </summary>
        private readonly string _insertCommand;
        /// <summary>
        /// Shared object handed out by GetInstance; it stays null until the first call.
        /// </summary>
        private static DemoDataBO _instance;
        /// <summary>
        /// Creates the object on the first call and returns that same object on every later call.
        /// The constructor is public, so code calling new directly gets a separate object.
        /// </summary>
        public static DemoDataBO GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DemoDataBO();
            }
            return _instance;
        }

        public DemoDataBO()
        {
            // Relies on _isMySQL already being set by its field initializer.
            _insertCommand = _isMySQL ? "INSERT IGNORE" : "INSERT OR IGNORE";
        }
        /// <summary>
        /// Returns display labels in a fixed order, and a caller that maps a choice back by its
        /// position depends on that order. The list is never empty: it holds either one entry or
        /// eight.
        /// </summary>
        public List<string> GetAvaiableBusinessModels()
        {
            List<string> models = new List<string>();
            // When the licence country code equals 55, the list holds only the Brasil entry and no
            // other model is offered.
            if (XDLicence.ClientCountryCode == 55)
                models.Add("Brasil - Sistema Fiscal Paulista");            
            else
            {                
                // For every other country code all eight models are listed, including the same
                // Brasil entry that the single-entry branch returns.
                models.Add("United Kingdom - United Kingdom Fiscal System");
                models.Add("Portugal - Certificação AT");
                models.Add("Brasil - Sistema Fiscal Paulista");
                models.Add("España - Sistema Fiscal");
                models.Add("Angola - Sistema Fiscal Angolano");
                models.Add("Italia - Sistema Fiscale Italiano");
                models.Add("Moçambique - Sistema Fiscal Moçambique");
                models.Add("France - Le système fiscal français");
            }
            // A new list is built on each call, so callers may change it without affecting later
            // calls.
            return models;
        }

        /// <summary>
        /// Picks one branch by the licensed program type, then one case by model, and returns the
        /// labels for that pair. Where a case adds two labels, the empty-database label always
        /// comes first, followed by the demo label. For example, POS with EN_UK gives "Empty
        /// Database (Retail)" then "Demo Database (Retail)". A program type not covered by any
        /// branch returns an empty list.
        /// </summary>
        public List<string> GetAvaiableDemos(BusinessModel model)
        {
            List<string> productTypes = new List<string>();            
            // Only one branch runs, because the checks are chained with else if.
            if (XDLicence.XDProgram == XDProg.REST)
            {
                #region REST
                // This switch has no default, so a model without a case here, for example any
                // value outside the eight listed, leaves the list empty.
                switch (model)
                {
                    case BusinessModel.PT_AT:
                        productTypes.Add("Base de Dados Vazia (REST)");
                        productTypes.Add("Restaurante Demonstrativo");
                        break;
                    case BusinessModel.BR_SPAULO:
                        productTypes.Add("Banco de Dados Vazio (REST)");
                        productTypes.Add("Restaurante XD Brasil Demonstrativo");
                        break;
                    case BusinessModel.ES_ES:
                        productTypes.Add("Base de Datos Vacia (REST)");
                        productTypes.Add("Restauración XD (REST)");
                        break;
                    case BusinessModel.PT_AO:
                        productTypes.Add("Base de Dados Vazia (REST-Angola)");
                        productTypes.Add("Restaurante Demonstrativo Angola");
                        break;
                    case BusinessModel.PT_MZ:
                        productTypes.Add("Base de Dados Vazia (REST-Moçambique)");                                                
                        break;                    
                    case BusinessModel.IT_IT:
                        productTypes.Add("Basi di Dati Vuota (REST)");
                        productTypes.Add("Ristorante XD (REST)");
                        break;
                    case BusinessModel.EN_UK:
                        productTypes.Add("Empty Database (REST)");
                        productTypes.Add("Demo Restaurant (REST)");
                        break;
                    case BusinessModel.FR_FR:
                        productTypes.Add("Base de Données Vide (REST)");
                        break;                    
                }
                #endregion
            }
            else if (XDLicence.XDProgram == XDProg.POS)
            {
                #region POS
                // Unlike the REST branch, a model with no case here falls to the default and still
                // gets one empty-database label.
                switch (model)
                {
                    case BusinessModel.PT_AT:
                        productTypes.Add("Base de Dados Vazia (POS)");
                        productTypes.Add("POS Demonstrativo");
                        break;
                    case BusinessModel.BR_SPAULO:
                        productTypes.Add("Banco de Dados Vazio (Comercio)");
                        productTypes.Add("Demonstrativo Brasil (Comercio)");
                        break;
                    case BusinessModel.ES_ES:
                        productTypes.Add("Base de Datos Vacia (Comercio)");
                        productTypes.Add("Tienda XD (Comercio)");
                        break;
                    case BusinessModel.PT_AO:
                        productTypes.Add("Base de Dados Vazia (POS-Angola)");
                        productTypes.Add("POS Demonstrativo Angola");
                        break;
                    case BusinessModel.PT_MZ:
                        productTypes.Add("Base de Dados Vazia (REST-Moçambique)");                        
                        break;
                    case BusinessModel.IT_IT:
                        productTypes.Add("Basi di Dati Vuota (POS)");
                        break;
                    case BusinessModel.EN_UK:
                        productTypes.Add("Empty Database (Retail)");
                        productTypes.Add("Demo Database (Retail)");
                        break;
                    case BusinessModel.FR_FR:
                        productTypes.Add("Base de Données Vide (POS)");
                        break;
                    // Catches every BusinessModel value not matched above, so a POS licence never
                    // gets an empty list.
                    default:
                        productTypes.Add("Empty Database (POS)");
                        break;
                }
                #endregion
            }
            else if (XDLicence.XDProgram == XDProg.Disco)
            {
                #region Disco
                // Every case adds exactly one label. PT_AO and PT_MZ have no case of their own and
                // fall through to the default English label.
                switch (model)
                {
                    case BusinessModel.PT_AT:
                        productTypes.Add("Base de Dados Vazia (DISCO)");
                        break;
                    case BusinessModel.BR_SPAULO:
                        productTypes.Add("Banco de Dados Vazio (DISCO)");
                        break;
                    case BusinessModel.ES_ES:
                        productTypes.Add("Base de Datos Vacia (DISCO)");
                        break;                    
                    case BusinessModel.IT_IT:
                        productTypes.Add("Basi di Dati Vuota (DISCO)");
                        break;
                    case BusinessModel.EN_UK:
                        productTypes.Add("Empty Database (DISCO)");
                        break;
                    case BusinessModel.FR_FR:
                        productTypes.Add("Base de Données Vide (DISCO)");
                        break;
                    default:
                        productTypes.Add("Empty Database (DISCO)");
                        break;
                }
                #endregion
            }
            else if(XDLicence.XDProgram == XDProg.SPA)
            {
                #region SPA
                // Only PT_AT, BR_SPAULO and ES_ES get a second, demo entry. PT_AO and PT_MZ reach
                // the default.
                switch (model)
                {
                    case BusinessModel.PT_AT:
                        productTypes.Add("Base de Dados Vazia (SPA)");
                        productTypes.Add("SPA Demonstrativo");
                        break;
                    case BusinessModel.BR_SPAULO:
                        productTypes.Add("Banco de Dados Vazio (SPA)");
                        productTypes.Add("SPA Brasil Demonstrativo");
                        break;
                    case BusinessModel.ES_ES:
                        productTypes.Add("Base de Datos Vacia (SPA)");
                        productTypes.Add("SPA Espana Demostrativo");
                        break;                    
                    case BusinessModel.IT_IT:
                        productTypes.Add("Basi di Dati Vuota (SPA)");
                        break;
                    case BusinessModel.EN_UK:
                        productTypes.Add("Empty Database (SPA)");
                        break;
                    case BusinessModel.FR_FR:
                        productTypes.Add("Base de Données Vide (SPA)");
                        break;
                    default:
                        productTypes.Add("Empty Database (SPA)");
                        break;
                }
                #endregion
            }
            else if(XDLicence.XDProgram == XDProg.GC || XDLicence.XDProgram == XDProg.GC_REST)
            {
                #region GC
                // This branch serves both GC and GC_REST licences, so the two program types see
                // identical lists for every model.
                switch (model)
                {
                    case BusinessModel.PT_AT:
                        productTypes.Add("Base de Dados Vazia (GC)");
                        productTypes.Add("SPA Demonstrativo");
                        break;
                    case BusinessModel.BR_SPAULO:
                        productTypes.Add("Banco de Dados Vazio (GC)");
                        break;
                    case BusinessModel.ES_ES:
                        productTypes.Add("Base de Datos Vacia (GC)");
                        break;
                    case BusinessModel.IT_IT:
                        productTypes.Add("Basi di Dati Vuota (GC)");
                        break;
                    case BusinessModel.PT_AO:
                        productTypes.Add("Base de Dados Vazia (GC)");
                        break;
                    case BusinessModel.PT_MZ:
                        productTypes.Add("Base de Dados Vazia (GC)");                        
                        break;
                    case BusinessModel.EN_UK:
                        productTypes.Add("Empty Database (GC)");
                        break;
                    case BusinessModel.FR_FR:
                        productTypes.Add("Base de Données Vide (GC)");
                        break;
                    // Reached only by models without a case above; every model named in this
                    // switch, including PT_AO and PT_MZ, has its own case.
                    default:
                        productTypes.Add("Empty Database (GC)");
                        break;
                }
                #endregion
            }
            // If none of the program branches matched, this returns the empty list created at the
            // top of the method.
            return productTypes;
        }
        
    }
}
