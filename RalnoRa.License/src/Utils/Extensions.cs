/*
 * Turns CommissionType and LicenseModules values into the Portuguese labels shown for them. It
 * does this through two extension methods named ToText, each of which picks a fixed string in a
 * switch on the enum value. The two differ on values they have no case for: the CommissionType one
 * returns a marked text carrying the raw number, while the LicenseModules one returns an empty
 * string. Neither keeps state or calls the other, so they can be called in any order. The labels
 * here are written apart from the enums' own comments, so editing one leaves the other as it was.
 */
namespace RalnoRa.License.Utils
{
    /// <summary>
    /// The class is static, so both ToText methods are called as if they were instance methods on
    /// the enum value; for example, CommissionType.XDSMS.ToText() returns "Pacote SMS".
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Maps each of the five CommissionType members to its label; any other number, which can
        /// reach here through a cast from int, falls to the default branch.
        /// </summary>
        public static string ToText(this CommissionType item)
        {
            // Every branch below, default included, assigns this, which is what lets the return
            // after the switch compile; dropping the default branch would leave it possibly
            // unassigned and fail to build.
            string toReturn;

            // Matches on the underlying number, so a value read back as 3 gets the refund label
            // whichever way it was produced.
            switch (item)
            {
                // License is 0, the default of CommissionType, so an unset or zero-initialised
                // value shows the subscription-licence label rather than the untranslated marker.
                case CommissionType.License:
                    toReturn = "Licença de Subscrição";
                    break;
                // XDSMS (1) and XDFinance (2) share their numbers with LicenseModules.XDOrders and
                // Invoicing, but the overload is chosen by the static type, so (CommissionType)1
                // and (LicenseModules)1 give different labels.
                case CommissionType.XDSMS:
                    toReturn = "Pacote SMS";
                    break;
                case CommissionType.XDFinance:
                    toReturn = "XD Finance";
                    break;
                case CommissionType.CommissionRefund:
                    toReturn = "Reembolso";
                    break;
                // CommissionReturn (4) is the highest member with a case; a member added to
                // CommissionType without a case here shows the untranslated marker.
                case CommissionType.CommissionReturn:
                    toReturn = "Devolução de Comissão";
                    break;
                default:
                    // Keeps the number visible for values without a label: (CommissionType)7 gives
                    // "[Não Traduzido 7]", and a cast of -1 gives "[Não Traduzido -1]".
                    toReturn = $"[Não Traduzido {(int)item}]";
                    break;
            }

            // Never null, because each branch assigns a literal or an interpolated string.
            return toReturn;
        }

        /// <summary>
        /// Gives the label for one module. Aliases share their target's number, so
        /// LicenseModules.GDPR reaches the GDPR1 case and StockControl reaches the StockManagement
        /// case. Values with no case, such as 0 and Payments through RemoteConnection, yield an
        /// empty string.
        /// </summary>
        public static string ToText(this LicenseModules licenseModules)
        {
            // Assigned on every path below, as in the CommissionType overload.
            string toReturn;

            // Each case compares against a constant number, and C# rejects two case labels with
            // the same value. A case for an alias such as eCommerce next to OnlineShop would
            // therefore not compile; an alias's text comes from its target's case.
            switch (licenseModules)
            {
                case LicenseModules.XDOrders:
                    toReturn = "Barman Order";
                    break;
                case LicenseModules.Invoicing:
                    toReturn = "Faturação";
                    break;
                case LicenseModules.Purchasing:
                    toReturn = "Compras";
                    break;
                case LicenseModules.ShippingNotes:
                    toReturn = "Guias de Transporte";
                    break;
                case LicenseModules.Treasury:
                    toReturn = "Tesouraria";
                    break;
                case LicenseModules.CustomerLedger:
                    toReturn = "Conta Correntes Clientes";
                    break;
                case LicenseModules.SupplierLedger:
                    toReturn = "Conta Correntes Fornecedores";
                    break;
                case LicenseModules.SalesmanLedger:
                    toReturn = "Conta Correntes Utilizadores";
                    break;
                case LicenseModules.CustomerCovenantAgreements:
                    toReturn = "Avenças";
                    break;
                case LicenseModules.X64:
                    toReturn = "X64";
                    break;
                case LicenseModules.AirMenu:
                    toReturn = "AirMenu";
                    break;
                // Also reached by the StockControl alias, which has the same number.
                case LicenseModules.StockManagement:
                    toReturn = "Controlo de Stock";
                    break;
                case LicenseModules.BusinessInteligence:
                    toReturn = "Business Inteligence";
                    break;
                case LicenseModules.Crm:
                    toReturn = "CRM";
                    break;
                case LicenseModules.Excel:
                    toReturn = "Excel";
                    break;
                case LicenseModules.DynamicReporting:
                    toReturn = "Relatórios Dinâmicos";
                    break;
                case LicenseModules.Scripting:
                    toReturn = "Scripting";
                    break;
                case LicenseModules.ExtraFields:
                    toReturn = "Campos Extra";
                    break;
                case LicenseModules.FreeTables:
                    toReturn = "Tabelas Libres";
                    break;
                case LicenseModules.KitchenDisplay:
                    toReturn = "Monitor de Cozinha";
                    break;
                case LicenseModules.PublicityDisplay:
                    toReturn = "Monitor de Publicidade";
                    break;
                case LicenseModules.VideoSurveillance:
                    toReturn = "Video Vigilância";
                    break;
                case LicenseModules.ExpenseAndRevenueManagement:
                    toReturn = "Gestão de Despesas e Lucros";
                    break;
                case LicenseModules.CloudDatabase:
                    toReturn = "Base de dados na Cloud";
                    break;
                case LicenseModules.Warehouse:
                    toReturn = "Armazém";
                    break;
                case LicenseModules.Supplier:
                    toReturn = "Fornecedor";
                    break;
                // The cases are not in numeric order (PizzaModule, 50, comes right after Supplier,
                // 26); since the switch matches by value, where a case sits has no effect on the
                // result.
                case LicenseModules.PizzaModule:
                    toReturn = "Modulo de Pizzas";
                    break;
                case LicenseModules.TakeAway:
                    toReturn = "Take-Away / Delivery";
                    break;
                case LicenseModules.MenuCombo:
                    toReturn = "Menus Combo";
                    break;
                case LicenseModules.Cloakroom:
                    toReturn = "Bengaleiro";
                    break;
                case LicenseModules.PowerON:
                    toReturn = "PowerON";
                    break;
                case LicenseModules.ItemAttributes:
                    toReturn = "Atributos";
                    break;
                case LicenseModules.Batches:
                    toReturn = "Lotes";
                    break;
                case LicenseModules.SerialNumber:
                    toReturn = "Números de Série";
                    break;
                case LicenseModules.Composite:
                    toReturn = "Artigos Compostos";
                    break;
                case LicenseModules.ItemPriceTables:
                    toReturn = "Tabelas de Preço";
                    break;
                case LicenseModules.AdvancedDiscount:
                    toReturn = "Descontos Avançados";
                    break;
                case LicenseModules.CitizenCardReader:
                    toReturn = "Leitor de Cartão de Cidadão";
                    break;
                case LicenseModules.FunctionLog:
                    toReturn = "Log Funções";
                    break;
                case LicenseModules.OperationLog:
                    toReturn = "Log Operações";
                    break;
                case LicenseModules.DragAndDrop:
                    toReturn = "Drag & Drop";
                    break;
                case LicenseModules.CommunicationShippingNotes:
                    toReturn = "Comunicação de Guias de Transporte";
                    break;
                case LicenseModules.LabelsUnlimited:
                    toReturn = "";
                    break;
                // Share (30) is labelled "Smart Connect", matching the enum's comment rather than
                // the member name.
                case LicenseModules.Share:
                    toReturn = "Smart Connect";
                    break;
                case LicenseModules.ChecksRegistration:
                    toReturn = "Registo de Cheques";
                    break;
                case LicenseModules.Orders:
                    toReturn = "Pedidos";
                    break;
                case LicenseModules.Budgets:
                    toReturn = "Orçamento";
                    break;
                case LicenseModules.InternalDocuments:
                    toReturn = "Documentos Internos";
                    break;
                case LicenseModules.CashTaxRegime:
                    toReturn = "Regime de IVA de Caixa";
                    break;
                case LicenseModules.DocumentConversionInLot:
                    toReturn = "Conversão de Documentos em Lotes";
                    break;
                case LicenseModules.DocumentPrintingInLot:
                    toReturn = "Impressão de Documentos em Lotes";
                    break;
                case LicenseModules.PassiveSubjectInversion:
                    toReturn = "Sujeitos Passivos";
                    break;
                case LicenseModules.AutoInvoice:
                    toReturn = "Auto-Faturação";
                    break;
                case LicenseModules.SaleZones:
                    toReturn = "Zonas de Venda";
                    break;
                case LicenseModules.ExportToAccounting:
                    toReturn = "Exportação Contabilidade";
                    break;
                case LicenseModules.NetworkMap:
                    toReturn = "Mapa de Rede";
                    break;
                case LicenseModules.GeographicMapCustomer:
                    toReturn = "Mapa Geográfico de Clientes";
                    break;
                case LicenseModules.DocumentsLayoutEdition:
                    toReturn = "Edição de Documentos";
                    break;
                case LicenseModules.ModuleOffice:
                    toReturn = "Modo Offline";
                    break;
                case LicenseModules.BarCodes:
                    toReturn = "Cód Barras";
                    break;
                case LicenseModules.AlternativeBarCodes:
                    toReturn = "Cód. Barra Alternativos";
                    break;
                case LicenseModules.OperatingNetwork:
                    toReturn = "Operações de rede";
                    break;
                case LicenseModules.MultiCurrency:
                    toReturn = "Multi-Moeda";
                    break;
                case LicenseModules.DocumentsConfiguration:
                    toReturn = "Configuração de Documentos";
                    break;
                case LicenseModules.SeriesDocuments:
                    toReturn = "Series de Documento";
                    break;
                case LicenseModules.Inventories:
                    toReturn = "Inventario";
                    break;
                case LicenseModules.XDItems:
                    toReturn = "XD Items";
                    break;
                // PointsDiscount still has a case even though the enum marks it as discontinued,
                // so a stored 58 still shows a label.
                case LicenseModules.PointsDiscount:
                    toReturn = "Sistema de Pontos";
                    break;
                case LicenseModules.ModePOS:
                    toReturn = "XD Retail";
                    break;
                case LicenseModules.CommunicationShippingNotesAuto:
                    toReturn = "Comunicação das Guias de Transporte Automático";
                    break;
                case LicenseModules.PrintDocumentsA4:
                    toReturn = "Documentos A4";
                    break;
                case LicenseModules.Delivery:
                    toReturn = "Delivery";
                    break;
                case LicenseModules.InventoryCommunication:
                    toReturn = "Comunicação de Inventários";
                    break;
                case LicenseModules.ScalesSupport:
                    toReturn = "Balanças";
                    break;
                case LicenseModules.FullCheckingAcount:
                    toReturn = "Conta Corrente Completa";
                    break;
                case LicenseModules.CashDro:
                    toReturn = "CashDro";
                    break;
                case LicenseModules.Commissions:
                    toReturn = "Comissões";
                    break;
                // Labels like "XD 360" and "XD Dash Mobile" add spaces the member names lack, so
                // the text cannot be derived from the name and must be kept here.
                case LicenseModules.XD360:
                    toReturn = "XD 360";
                    break;
                case LicenseModules.SectionScales:
                    toReturn = "Balanças Grande Porte";
                    break;
                case LicenseModules.XDDashMobile:
                    toReturn = "XD Dash Mobile";
                    break;
                case LicenseModules.PACKPREMIUM:
                    toReturn = "Pack Premium";
                    break;
                case LicenseModules.ItemContracts:
                    toReturn = "Contratos";
                    break;
                // GDPR1 is also the target of the GDPR alias, so both print "GDPR 1"; GDPR2 is a
                // separate number with its own case below.
                case LicenseModules.GDPR1:
                    toReturn = "GDPR 1";
                    break;
                case LicenseModules.GDPR2:
                    toReturn = "GDPR 2";
                    break;
                case LicenseModules.ExportLog:
                    toReturn = "Exportação de Log";
                    break;
                case LicenseModules.TaxFree:
                    toReturn = "Tax Free";
                    break;
                case LicenseModules.ElectronicPaymentIntegration:
                    toReturn = "Integração de Pagamentos Eletrónicos";
                    break;
                case LicenseModules.ElectronicInvoice:
                    toReturn = "Faturação Eletrónica";
                    break;
                case LicenseModules.DistributeCosts:
                    toReturn = "Distribuição de Custos";
                    break;
                case LicenseModules.TPA:
                    toReturn = "TPA";
                    break;
                // LoyaltySystem (107) is the highest licence number; its case sits among the
                // loyalty labels rather than at the end.
                case LicenseModules.LoyaltySystem:
                    toReturn = "Sistema de fidelização";
                    break;
                case LicenseModules.QeroLoyaltySystem:
                    toReturn = "Sistema de fidelização QERO";
                    break;
                // Also returned for the eCommerce alias.
                case LicenseModules.OnlineShop:
                    toReturn = "Lojas Online";
                    break;
                case LicenseModules.Ambrosio:
                    toReturn = "Ambrosio";
                    break;
                case LicenseModules.FuelTaxDescriptors:
                    toReturn = "Taxas de Combustíveis";
                    break;
                case LicenseModules.ExcelDocumentGeneration:
                    toReturn = "Geração de Documentos por Excel";
                    break;
                case LicenseModules.MssIntegration:
                    toReturn = "Integração MSS";
                    break;
                case LicenseModules.PublicEntitiesInvoicing:
                    toReturn = "Faturação a Entidade Publica";
                    break;
                case LicenseModules.B2B:
                    toReturn = "B2B";
                    break;
                // TaskScheduling (99) returns a Portuguese description, not the scheduler name
                // given in the enum's comment.
                case LicenseModules.TaskScheduling:
                    toReturn = "Agendador de Tarefas";
                    break;
                case LicenseModules.XDOrdersPrinting:
                    toReturn = "Impressão XDOrders";
                    break;
                case LicenseModules.ItemIssue:
                    toReturn = "Gestão de Edições (Revistas)";
                    break;
                case LicenseModules.VaspIntegration:
                    toReturn = "Integração VASP";
                    break;
                // Also returned for the MBWayPayment alias.
                case LicenseModules.MbWayIntegration:
                    toReturn = "Integração MBWay";
                    break;
                // Also returned for the GuitaPayment alias.
                case LicenseModules.GuitaIntegration:
                    toReturn = "Integração GITA";
                    break;
                case LicenseModules.IAQueryGenerator:
                    toReturn = "Geração de Queries AI";
                    break;
                // InvoiceImporter (106) is the last case in the list; a new module number needs
                // its own case added here, or its label will be the empty default.
                case LicenseModules.InvoiceImporter:
                    toReturn = "Importação de Faturas AI";
                    break;
                // Reached by 0, by the four members numbered from 1001, and by any cast number
                // that no case names, such as (LicenseModules)200; callers checking for an empty
                // result can't tell these apart.
                default:
                    toReturn = "";
                    break;
            }

            // Returns a non-null string on every path, so callers can concatenate or compare it
            // without a null check.
            return toReturn;
        }

    }
}
