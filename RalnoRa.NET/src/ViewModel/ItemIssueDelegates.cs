using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.ViewModel
{
    /// <summary>
    /// True when an issue with this id already exists (in this document or elsewhere).
    /// </summary>
    public delegate bool FindItemIssueDelegate(string issueId);

    /// <summary>
    /// True when the quantity may be issued.
    /// </summary>
    public delegate bool CheckIssueQuantityDelegate(decimal quantity);

    /// <summary>
    /// Asks for the issues (batches, serial numbers) of a document line: the line, the stock flow
    /// of its document, and the issues it already has.
    /// </summary>
    public class RequestItemIssueInfoEventArgs : EventArgs
    {
        public RequestItemIssueInfoEventArgs(DocumentDetail originalDetail, StockFlow stockFlow, List<ItemIssue> itemIssues)
        {
            OriginalDetail = originalDetail;
            StockFlow = stockFlow;
            ItemIssues = itemIssues;
        }

        public DocumentDetail OriginalDetail { get; private set; }

        public StockFlow StockFlow { get; private set; }

        public List<ItemIssue> ItemIssues { get; set; }
    }
}
