/*
 * Maps status reason codes of a payment transaction to a short Portuguese status word and a longer
 * Portuguese message. GetResponseForStatus asks GetResponseDictionary for the full table on each
 * call, looks the code up and hands both texts back through out parameters. It returns null for
 * both when the code is unknown. The table has 21 entries: GT_2000 is marked accepted, GT_4015 is
 * marked processing, and the other 19 are marked refused. ResponseDetails is also the type of the
 * status reason in TransactionDataResponse, so the same two texts can travel inside a transaction.
 */
using System.Collections.Generic;

namespace RalnoRa.Entities.Guita
{
    /// <summary>
    /// No state is kept between calls, so one instance can serve any number of lookups.
    /// </summary>
    public class DictionaryResponseTransaction
    {

        /// <summary>
        /// Texts for one code: Description is the status word, Message the explanation shown for
        /// that status.
        /// </summary>
        public class ResponseDetails
        {
            public string Description { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Lookup is exact and case sensitive, using the dictionary's default string comparer. For
        /// example, "GT_2001" yields "Indeferido" and the insufficient-funds message, while
        /// "gt_2001" or "GT_1234" yields null for both. A null statusReason makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public void GetResponseForStatus(string statusReason, out string description, out string message)
        {
            // Each call builds a fresh dictionary, so no table is shared between calls or
            // instances.
            Dictionary<string, ResponseDetails> responseDic = GetResponseDictionary();
            // Checking first means a missing key goes to the else branch instead of the indexer
            // throwing KeyNotFoundException.
            if (responseDic.ContainsKey(statusReason))
            {
                // Both texts come from the same entry, so Description and Message always belong to
                // one code.
                description = responseDic[statusReason].Description;
                message = responseDic[statusReason].Message;
            }
            else
            {
                // Both out values must be set on every path; a null Description is how callers can
                // tell that no code matched.
                description = null;
                message = null;
            }
        }

        /// <summary>
        /// Private, so GetResponseForStatus is the only way in. The initializer calls Add for each
        /// entry, so adding a code that is already present throws ArgumentException the first time
        /// the table is built. Keep every code unique when extending it.
        /// </summary>
        private static Dictionary<string, ResponseDetails> GetResponseDictionary()
        {
            // Entry order has no effect on lookup: GT_4010 sits near the end and is found by its
            // key like any other.
            return new Dictionary<string, ResponseDetails>()
            {
                {
                    "GT_2000",
                    new ResponseDetails()
                    {
                        Description = "Aceitado",
                        Message = "Êxito. Operação concluída com êxito"
                    }
                },
                {
                    "GT_1000",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Número de telefone inválido"
                    }
                },
                {
                    "GT_1001",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Formato de quantidade inválida"
                    }
                },
                {
                    "GT_1005",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Número de Telefone / Pagamento Online desativado no GUITA APP"
                    }
                },
                {
                    "GT_1008",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Tempo limite de execução da solicitação de recurso (verifique a tabela de temporização)"
                    }
                },
                {
                    "GT_2001",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Fundos insuficientes para concluir a transação"
                    }
                },
                {
                    "GT_2002",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Desarmado / Rejeitado pelo cliente"
                    }
                },
                {
                    "GT_3030",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Valor excede o limite / Valor inferior ao mínimo permitido"
                    }
                },
                {
                    "GT_4000",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Solicitação incorreta, Atributo necessário ou inválido, Serviço indisponível, Operação não executada"
                    }
                },
                {
                    "GT_4006",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Solicitação de recurso já processada/concluída"
                    }
                },
                {
                    "GT_4007",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Recurso pai já processado/concluído"
                    }
                },
                {
                    "GT_4008",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Solicitação de recurso cancelada"
                    }
                },
                {
                    "GT_4011",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Credenciais de conta inválidas fornecidas"
                    }
                },
                {
                    "GT_4012",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Token inválido / expirado."
                    }
                },
                {
                    "GT_4015",
                    new ResponseDetails()
                    {
                        Description = "Processamento",
                        Message = "Solicitação de recurso em andamento / solicitada"
                    }
                },
                {
                    "GT_4030",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "A conta está bloqueada / bloqueada / desativadaa"
                    }
                },
                {
                    "GT_4040",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Recurso não encontrado"
                    }
                },
                {
                    "GT_6004",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Falha de comunicação"
                    }
                },
                {
                    "GT_6040",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Conta não encontrada"
                    }
                },
                {
                    "GT_4010",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Token de autorizaçao inválida"
                    }
                },
                {
                    "GT_9000",
                    new ResponseDetails()
                    {
                        Description = "Indeferido",
                        Message = "Erro desconhecido / Erro genérico"
                    }
                }
            };
        }
    }
}
