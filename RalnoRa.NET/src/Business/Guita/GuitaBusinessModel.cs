/*
 * Loads the Guita payment configuration on construction, throwing GuitaTransactionException when
 * ConfigProvider cannot fill it, and exposes its token; a null or empty token makes UserIsLogged
 * false.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Entities.Guita;

namespace RalnoRa.Business.Guita
{
    public class GuitaBusinessModel
    {
        private readonly GuitaPaymentConfig _guitaPaymentConfig;

        public GuitaBusinessModel()
        {
            _guitaPaymentConfig = new GuitaPaymentConfig();
            if (!new ConfigProvider().Get(_guitaPaymentConfig))
                throw new GuitaTransactionException("Configuração Guita não encontrada!");
        }

        public bool UserIsLogged => !String.IsNullOrEmpty(_guitaPaymentConfig?.Token);

        public string Token
        {

            get => _guitaPaymentConfig?.Token;
            // Changes only the loaded configuration object; nothing here saves it.
            set => _guitaPaymentConfig.Token = value;
        }
    }
}
