using System;
using System.ComponentModel;
using RalnoRa.License;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Stored as a 64-bit bitmask, so each member must keep a unique single bit; changing a bit's
    /// position changes what saved settings mean.
    /// </summary>
    [Flags()]
    public enum AdvancedFlags : Int64
    {
        /// <summary>
        /// Hidden from option lists because zero means no option is set.
        /// </summary>
        [Browsable(false)]
        None = 0,

        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName(40254)]// Opções:Exportar documento assinado para arquivo documental
        [EnumValueDescription(40255)] // Exportar o documento assinado após processo de CE
        EInvoicingExportSignedDocumentToDigitalArchive = 1L << 0,

        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName(40256)]// Opções:Serviços no Contabilizador de Artigos
        [EnumValueDescription(40257)] // Serviços no Contabilizador de Artigos
        IncludeServiceItemsInItemCount = 1L << 1,

        [EnumGroup(40258)] // Opções: Opções de Documentos(2/2)
        [EnumDisplayName(40259)]// Opções:Não alterar a taxa Retenção ao atualizar o IVA
        [EnumValueDescription(40260)] // Quando alterado, a taxa de retenção não altera respeitando a sua especificação inicial.
        DoNotChangeHoldingTaxTypeOnVatUpdate = 1L << 2,

        [EnumGroup(40258)] // Opções: Opções de Documentos(2/2)
        [EnumDisplayName(40261)]// Opções:Artigos criados com Controlo de Stock por defeito
        [EnumValueDescription(40262)] // Todos os artigos criados ficam com o controlo de stock activo
        SetStockControlByDefault = 1L << 3,

        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName(40263)]// Opções:Não interromper processo ao encontrar artigos com preço a zero.
        [EnumValueDescription(40264)] // Quando existente, o processamento em Gestão de Preços e Actualização de Vendas não interrompe caso encontre artigos sem preço (preço a zero).
        DoNotCheckNullPriceInBulkOperations = 1L << 4,

        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName(40265)]// Opções:Utilizar Stock à Data em Documentos de Contagem
        [EnumValueDescription(40266)] // Assinalando esta opção, o preenchimento dos documentos de Correção de Stocks/Inventário é realizado mediante a carga do stock à data, ao invés do stock actual.
        UseStockOnDateForCountDocuments = 1L << 5,

        /// <summary>
        /// The name says DoNotRebuild but the description turns recalculation on; the set bit is
        /// what code tests, so do not rename by meaning alone.
        /// </summary>
        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName(40307)]// Opções:Recálculo de stock em Compras e Alfandegas.
        [EnumValueDescription(40308)] // Activa a opção de recálculo de stock em documentos de Compras e Alfandegas.
        DoNotRebuildStockOnPurchasesAndStocks = 1L << 6,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(40313)]// Opções:Bloquear Artigos com Estado de Divulgação 'Descontinuado'
        [EnumValueDescription(40314)] // Impede a utilização de artigos com o estado de divulgação 'Descontinuado'.
        PreventDiscontinuedItemsUsage = 1L << 7,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(40345)]// Opções:Distribuir Custos de Expedição nas Compras.
        [EnumValueDescription(40346)] // Quando activada, na linha de custos a totalização dos valores será distribuída proporcionalmente pelas linhas do documento.
        DistributeShipmentCostsOnPurchases = 1L << 8,

        [EnumGroup(40258)]// Opções: Opções de Documentos(2/2)
        [EnumDisplayName(40590)]// Opções:Editar na aplicação de CRM
        [EnumValueDescription(40591)] // Marcando esta opção, a edição dos dados na janela de Edição do documento faz com que o foco da aplicação mude para a aplicação de CRM, na entidade referente ao documento.
        EditEntityInCrm = 1L << 9,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(40597)]// Opções:Consultar a posição de risco sempre em Vendas
        [EnumValueDescription(40598)] // Consultar a Posição de Risco sempre que se altera uma entidade em Documentos de Venda
        AlwaysCheckCreditOnSales = 1L << 10,

        /// <summary>
        /// Bit 11 is skipped; reusing it later would change how stored values that may have it set
        /// are read.
        /// </summary>
        [EnumGroup(40253)]
        [EnumDisplayName(40675)]// Opções:Bloquear o stock após inventário.
        [EnumValueDescription(40676)] // Não efectua recálculos nem alterações de stock após operação de inventário.
        LockStockAfterInventory = 1L << 12,

        [EnumGroup(40253)]
        [EnumDisplayName(40717)]// Opções:Retorno de Número de Série
        [EnumValueDescription(40718)] // Permite fazer retorno do número de série seleccionado, na linha do primeiro documento de origem.
        ReturnSerialNumbers = 1L << 13,

        /// <summary>
        /// The display label and the name describe different costs; the bit must keep its meaning
        /// regardless.
        /// </summary>
        [EnumGroup(40258)]
        [EnumDisplayName(40728)]// Opções:Associar a rentabilidade ao Cú do Produto
        [EnumValueDescription(40729)] // Apresenta o Custo Médio do artigo em vez do Custo do Produto
        ProfitOnAverageCostPrice = 1L << 14,

        // Names the reports of other versions use for the flag above: with it set, costs and
        // margins are taken at the average cost price.
        UseAverageCost = ProfitOnAverageCostPrice,
        AverageCost = ProfitOnAverageCostPrice,
        UseAverageCostPrice = ProfitOnAverageCostPrice,
        UsePluAverageCost = ProfitOnAverageCostPrice,
        UseAverageCostPriceForDocuments = ProfitOnAverageCostPrice,
        UseAveragPriceForProfitCalculations = ProfitOnAverageCostPrice,
        PLUReportWithAverageCost = ProfitOnAverageCostPrice,
        CostItemOnPriceBasedOnAverageCost = ProfitOnAverageCostPrice,
        CompanyUsesAverageCostPrice = ProfitOnAverageCostPrice,
        CalcItemCostPriceAverage = ProfitOnAverageCostPrice,
        SalesMarginondocuments = ProfitOnAverageCostPrice,
        UseLastCostPrice = ProfitOnAverageCostPrice,
        Settings15 = ProfitOnAverageCostPrice,

        /// <summary>
        /// Bit 15 is skipped as well.
        /// </summary>
        [EnumGroup(40253)]
        [EnumDisplayName(40753)]
        [EnumValueDescription(40754)]
        ValidateStockOnSave = 1L << 16,

        /// <summary>
        /// Influencia a utilização de QR code em documentos, caso o tipo de documento assim o definir
        /// através do MacroXDQRCodeSale.
        /// </summary>
        [Browsable(false)]
        ActivateQRCode = 1L << 17,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(40757)]// Opções:Permitir datas não sequenciais em documentos internos de venda
        [EnumValueDescription(40758)] // Permite emitir documentos de venda internos de datas não sequenciais
        AllowNonSequenceDatesInInternalSaleDocuments = 1L << 18,

        [EnumGroup(40253)]
        [EnumDisplayName(40764)]
        [EnumValueDescription(40765)]
        GroupSalesOnPrint = 1L << 19,

        [EnumGroup(40253)]
        [EnumDisplayName(40767)]
        [EnumValueDescription(40768)]
        EcoTaxesInPurchases = 1L << 20,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(40771)]// Opções: Actualizar Artigos com Novo Preço de Custo ao Transformar (A)
        [EnumValueDescription(40772)] // Na transformação de documentos, actualiza sempre os artigos com o novo preço de custo.
        UpdateItemCostPriceWithoutDiscounts = 1L << 21,

        [EnumGroup(40258)]// Opções: Opções de Documentos(2/2)
        [EnumDisplayName(45579)]// Opções:Não fazer quebra de linha automática
        [EnumValueDescription(45580)] // Quando activo, na validação das linhas de dok o cursor fica em novo registo, não faz quebra de linha automática no print rápido.
        DokSkipAutomaticLineBreak = 1L << 22,

        /// <summary>
        /// The blank line below has no effect; all three attributes still apply to this member.
        /// </summary>
        [EnumGroup(45597)]// Opções: Opções de Documentos(1/2)

        [EnumDisplayName(45598)]// Opções:Ativar novo teclado de artigos
        [EnumValueDescription(45599)] // Ativa novo teclado virtual em qwerty no editor de dok, para facilitar a inserção de referencias que contenham letras.
        UseQwertyKeyboardOnItemN = 1L << 23,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(45678)]// Opções:Guardar logs da aplicação
        [EnumValueDescription(45679)] // Grava todas as operações alteradas de movimentos de caixa, detalhe de caixa diário, saídas e entradas de eventos, bem como todas as vendas de dok que sejam alteradas. Grava log do detalhe de caixa diário.
        UseTransactionAuditLog = 1L << 24,

        [EnumGroup(40253)]// Opções: Opções Gerais
        [EnumDisplayName(45747)]// Opções:Incluir vouchers expirados no pesquisar
        [EnumValueDescription(45748)] // Incluir no pesquisar os vouchers cuja data de validade esteja expirada.
        IncludeExpiredVouchersInSearch = 1L << 25,

        [EnumGroup(45597)]// Opções: Opções de Documentos(1/2)
        [EnumDisplayName(45757)]// Opções:Gravar amostra dxd das comunicações com a AT para diagnóstico
        [EnumValueDescription(45758)] // Gravar amostra certificada das comunicações e validações dxd.
        DumpOnInvoiceValidationException = 1L << 26,

        [EnumGroup(45597)]// Opções: Opções de Documentos(1/2)
        [EnumDisplayName(45768)]// Opções:Desactivar CE
        [EnumValueDescription(45769)] // Desactiva o motor de comunicação com a AT
        NoTransactionsOnInvoicingEngine = 1L << 27,

        [EnumGroup(40258)]// Opções: Opções de Documentos(2/2)
        [EnumDisplayName(45782)]// Opções:Valorização de Inventário por Nº do Documento/DataHora
        [EnumValueDescription(45783)] // Valoriza a CMC pelo numero do documento de inventário e Data/Hora
        ValueInventoryCommunicationByLastCostPrice = 1L << 28,

        /// <summary>
        /// From here on, literal strings take the place of resource ids. Visibility is limited by
        /// licence country and the subscription attribute.
        /// </summary>
        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName("Bloquear vendas após submissão de SAFT")]
        [EnumValueDescription("Não poderão ser emitidos/anulados documentos de venda fiscalmente relevantes se a data de emissão for inferior à data do último SAFT exportado na aplicação.")]
        [LicenseCountryVisibility(CountryCode.Portugal, CountryCode.Angola)]
        [SubscriptionOnly]
        BlockSalesAfterSaftSubmission = 1L << 29,

        [EnumGroup(40258)]// Opções: Opções de Documentos(2/2)
        [EnumDisplayName("Verificar e corrigir diferenças de arredondamento no SAFT")]
        [EnumValueDescription("Verificar e corrigir, caso existam, erros de arredondamento entre a soma das linhas e o total do documento na exportação do SAFT")]
        [LicenseCountryVisibility(CountryCode.Portugal, CountryCode.Angola)]
        VerifyRoundingErrorsIsSaftExport = 1L << 30,

        /// <summary>
        /// Bit 31 is the last bit that fits in 32 bits; from the next member on the value needs the
        /// Int64 base type.
        /// </summary>
        [EnumGroup(40258)] // Opções: Opções de Documentos(2/2)
        [EnumDisplayName("Não aplicar restrições RGPD a utilizadores administradores na exportação de dados")]
        [EnumValueDescription("Nas diferentes rotinas de exportação de dados, os utilizadores administradores não ficam limitados aos consentimentos dados pelos clientes.")]
        [ModuleActive(LicenseModules.GDPR)]
        OverrideGDPRRestrictionsForAdmins = 1L << 31,

        /// <summary>
        /// 1L &lt;&lt; 32 = 4294967296, which would overflow an Int32 enum, so the L suffix is
        /// required.
        /// </summary>
        [EnumGroup(45597)]// Opções: Opções de Documentos(1/2)
        [EnumDisplayName(46059)]
        [EnumValueDescription(46060)]
        BlockMultiPaymentWithoutSelection = 1L << 32,

        [EnumGroup(40253)] // Opções: Opções Gerais
        [EnumDisplayName("Adiantamentos deduzidos por Nota de Crédito")]
        [EnumValueDescription("Os adiantamentos são deduzidos pela geração automática de uma Nota de Crédito")]
        [LicenseCountryVisibility(CountryCode.Portugal, CountryCode.Angola)]
        AdvancementDeductedByCreditNote = 1L << 33,

        /// <summary>
        /// Shares its description resource with BlockMultiPaymentWithoutSelection.
        /// </summary>
        [EnumGroup(45597)]// Opções: Opções de Documentos(1/2)
        [EnumDisplayName(46687)]
        [EnumValueDescription(46060)]
        ShowTaxNumberInformation2ndScreen = 1L << 34,

        [EnumGroup(45597)]
        [EnumDisplayName(46751)]
        [EnumValueDescription(46752)]
        ResetBoardStatusOnDeleteTableFunction = 1L << 35,
    }
}
