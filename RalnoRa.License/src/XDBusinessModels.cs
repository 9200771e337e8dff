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

        // Models callers compare against. Their numbers are apart from the stored ones above, so a
        // licence's BusinessModel never reads as one of them unless it carries that number.
        Online = 101,
        CloseNavigation = 102,
        SoftwareHouse2018 = 103,
    }
}
