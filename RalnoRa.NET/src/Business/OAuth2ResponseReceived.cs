namespace RalnoRa.Business
{
    using System;

    /// <summary>
    /// The sign-in redirect came back to the local server: url is the address it was redirected
    /// to, with the token in its fragment, or null when the request could not be read.
    /// </summary>
    public delegate void OAuth2ResponseReceived(object sender, Uri url);
}
