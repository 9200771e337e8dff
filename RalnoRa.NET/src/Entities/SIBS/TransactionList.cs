/*
 * Models a paged transaction listing. A success flag and error text wrap Data, which gives the
 * record count, page size, page count, current page and that page's TransactionData items.
 */
namespace RalnoRa.Entities.SIBS
{
    public class TransactionList
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }

        public TransactionListOptions Data { get; set; }

    }

    public class TransactionListOptions
    {
        public int CountRecords { get; set; }
    public int Limit { get; set; }
    public int CountPages { get; set; }
    public int CurrentPage { get; set; }
        public TransactionData[] Items { get; set; }
    }
}
