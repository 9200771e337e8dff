namespace RalnoRa.License
{
    /// <summary>
    /// Tradicional is 0, so an unset value of this type reads as the traditional model.
    /// </summary>
    public enum XDBusinessModels
    {
        Tradicional = 0,
        Subscription = 1,
        YearSubscription = 2,
    }
}
