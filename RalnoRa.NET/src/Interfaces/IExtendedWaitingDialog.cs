/*
 * Returns a CancellationTokenSource; caption defaults to null and topmost to true.
 */
using System;
using System.Threading;

namespace RalnoRa.Interfaces
{
    public interface IExtendedWaitingDialog
    {
        CancellationTokenSource ShowWithCancellationAction(Action cancelAction, string caption = null, bool topmost = true);
    }
}
