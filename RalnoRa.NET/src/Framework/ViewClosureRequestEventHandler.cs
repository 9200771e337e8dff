/*
 * Handler signature for view closure requests that carry ViewClosureRequestEventArgs.
 */
namespace RalnoRa.Framework {
    public delegate void ViewClosureRequestEventHandler(object sender, ViewClosureRequestEventArgs e);
}
