/*
 * Two delegate types: one receives an error string, the other a token.
 */
using System;

namespace RalnoRa.Service.FA {
    public delegate void FaErrorReceived(String error);
    public delegate void AutenticacaoTokenReceived(FaToken token);
}
