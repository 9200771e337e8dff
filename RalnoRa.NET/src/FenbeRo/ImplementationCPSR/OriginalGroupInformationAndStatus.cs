using System.Collections.Generic;

namespace FenbeRo.ImplementationCPSR
{
    /// <summary>
    /// The fields are only plain storage; values and states are not checked, so consistency between
    /// the count, the control sum and the per-status counts is left to the code that fills them.
    /// </summary>
    public class OriginalGroupInformationAndStatus
    {
        string _originalMessageIdentification;
        string _originalMessageNameIdentification;

        /// <summary>
        /// Número de transações contido num grupo de transações é o número de transações pertencentes a um grupo de fim ao fim. Um grupo de fim a fim consiste apenas em um conjunto de transações de pagamento.
        /// </summary>
        string _originalNumberOfTransactions;

        /// <summary>
        /// Controlsum de um grupo de transações é a soma total de todos os montantes em todas transações em um grupo de fim a fim. Um grupo de fim a fim consiste apenas em um conjunto de transações de pagamento.
        /// </summary>
        decimal _originalControlsum;


        string _groupStatus;

        List<string> _statusReasonInformation;


        List<NumberOfTransactionsPerStatus> _numberOfTransationsPerStatus;

        /// <summary>
        /// Both lists start empty so callers can add to them straight away. Their setters accept
        /// null, and doing that would break StatusReasonInformationHolder.
        /// </summary>
        public OriginalGroupInformationAndStatus()
        {
            _statusReasonInformation = new List<string>();
            _numberOfTransationsPerStatus = new List<NumberOfTransactionsPerStatus>();

        }

        /// <summary>
        /// Indica o número identificador da mensagem original.
        /// Nota: Este número é indicado originalmente no Caracteristicas Painel do ficheiro de disquete. 
        /// </summary>
        public string OriginalMessageIdentification { get => _originalMessageIdentification; set => _originalMessageIdentification = value; }

        /// <summary>
        /// Indica o identificador da mensagem original [Tipo 2.11].
        /// </summary>
        public string OriginalMessageNameIdentification { get => _originalMessageNameIdentification; set => _originalMessageNameIdentification = value; }

        /// <summary>
        /// Indica o número de transações do grupo de transações.
        /// Nota: Este valor é indicado originalmente no Caracteristicas Painel do ficheiro de disquete.
        /// </summary>
        public string OriginalNumberOfTransactions { get => _originalNumberOfTransactions; set => _originalNumberOfTransactions = value; }

        /// <summary>
        /// Indica o valor total do ficheiro.
        /// Nota: Este valor é indicado originalmente no campo 38 dos Caracteristicas Painel do ficheiro de disquete.
        /// </summary>
        public decimal OriginalControlsum { get => _originalControlsum; set => _originalControlsum = value; }

        /// <summary>
        /// Tratamento ao nivel de mensagem (Tipo 3.11.0 caso PISR);
        /// O campo descreve o estado do grupo de primeiro nivel e identifica se este foi total ou parcialmente “Aceite/Rejeitado” ou se as transações que o compõem ainda necessitam ser tratadas.
        /// A uma mensagem com o status “Rejeitado” corresponde um ficheiro de erro, pelo que todos os pagamentos foram rejeitados, signficando que todos os pagamentos foram rejeitados.
        /// A uma mensagem com o status “Aceite” corresponde um ficheiro de aceitação, significando que todos os pagamentos foram devidamente processados e reconciliados.
        /// A uma mensagem com estado “Parcialmente Aceite” corresponde um ficheiro de aceitação e um ficheiro de erro.
        /// A uma mensagem com estado “Recebida” corresponde um ficheiro de aceitação. Este status existe apenas para mensagem de HIT (Transação instantanea) i.e. status "ACSP";
        /// Tipo 2.15 PISR Mensagens –  (ACTC-COR1)
        /// </summary>
        public string GroupStatus { get => _groupStatus; set => _groupStatus = value; }

        /// <summary>
        /// The caller's list is stored and not copied, so later changes to it also change what the
        /// holder text shows.
        /// </summary>
        public List<string> StatusReasonInformation { get => _statusReasonInformation; set => _statusReasonInformation = value; }
        /// <summary>
        /// This property is read-only and is rebuilt from StatusReasonInformation on every read. It
        /// throws if that list has been set to null.
        /// </summary>
        public string StatusReasonInformationHolder
        {
            get
            {
                // Concatenating strings is quadratic in the number of codes, which is fine while a
                // report carries only a few reason codes.
                string outStr = string.Empty;
                foreach (string s in _statusReasonInformation)
                {
                    // The comma goes before every item except the first. For example, "M000" and
                    // "X1" give "Mensagem totalmente aceite,X1", and an empty list gives an empty
                    // string.
                    if (outStr.Length > 0)
                    {
                        outStr = outStr + ",";
                    }

                    //info adicional de códigos de erro 
                    //https://www.cebbanco.pt/media/5676/codigos-retorno-ansuperiores-manual-tecnico-pisr.pdf
                    switch (s)
                    {
                        case "M000":
                            outStr = outStr + "Mensagem totalmente aceite";
                            break;

                        case "M001":
                            outStr = outStr + "Mensagem parcialmente aceite";
                            break;

                        case "M002":
                            outStr = outStr + "Mensagem totalmente rejeitada";
                            break;

                        case "M003":
                            outStr = outStr + "Identificação mensagem inválida ou não preenchida";
                            break;
                        case "M004":
                            outStr = outStr + "Quantidade de transacções mensagem inválidas";
                            break;
                        case "M005":
                            outStr = outStr + "Montante total da mensagem inválido";
                            break;
                        case "M006":
                            outStr = outStr + "Identificação do Initiating Party inválido/desconhecido";
                            break;
                        case "M007":
                            outStr = outStr + "Group Reversal inválido (pain.007)";
                            break;
                        case "M008":
                            outStr = outStr + "Mensagem em duplicado";
                            break;
                        case "M009":
                            outStr = outStr + "Devolução/R-transaction para Ordenante/Credor";
                            break;
                        case "M010":
                            outStr = outStr + "Data/hora de criação da mensagem inválida ou não preenchida";
                            break;
                        // These two codes begin with the letters "MO", not "M0", so they are
                        // separate cases from "M001" and "M002", and retyping them with a zero
                        // would send them to the default branch.
                        case "MO01":
                            outStr = outStr + "Identificação da mensagem original inválida";
                            break;
                        case "MO02":
                            outStr = outStr + "Nome da mensagem original inválida";
                            break;

                        // Codes not listed here are kept as they stand, so no reason code is lost
                        // and the output still has one item per list entry.
                        default:
                            outStr = outStr + s;
                            break;
                    }
                }
                return outStr;
            }
        }

        /// <summary>
        /// The caller's list is stored as it is and not copied.
        /// </summary>
        public List<NumberOfTransactionsPerStatus> NumberOfTransationsPerStatus { get => _numberOfTransationsPerStatus; set => _numberOfTransationsPerStatus = value; }
    }
}
