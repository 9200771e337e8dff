namespace FenbeRo.ImplementationCPSR
{
    /// <summary>
    /// Uma linha da contagem por estado de um grupo de transações (ISO 20022
    /// NumberOfTransactionsPerStatus): quantas transações ficaram num estado e a soma dos seus
    /// montantes.
    /// </summary>
    public class NumberOfTransactionsPerStatus
    {
        string _detailedNumberOfTransactions;
        string _detailedStatus;
        decimal _detailedControlSum;

        /// <summary>
        /// Número de transações do grupo que ficaram neste estado.
        /// </summary>
        public string DetailedNumberOfTransactions { get => _detailedNumberOfTransactions; set => _detailedNumberOfTransactions = value; }

        /// <summary>
        /// Estado destas transações (por exemplo ACCP, RJCT).
        /// </summary>
        public string DetailedStatus { get => _detailedStatus; set => _detailedStatus = value; }

        /// <summary>
        /// Soma dos montantes das transações neste estado.
        /// </summary>
        public decimal DetailedControlSum { get => _detailedControlSum; set => _detailedControlSum = value; }
    }
}
