namespace RalnoRa.Business.Glovo
{
    /// <summary>
    /// The Glovo business API calls this client makes; GlovoComunication maps each to its HTTP
    /// method and path.
    /// </summary>
    public enum Endpoint
    {
        EstimatePrice,
        CreateOrder,
        CreateOrderReturn,
        CreateMultiplePickUpOrder,
        CreateMultipleDropOffOrder,
        GetOrder,
        GetOrderTracking,
        GetOrderCourierContact,
        GetOrders,
        CancelOrder
    }

    /// <summary>
    /// The HTTP method of a Glovo call; None for a request not bound to a call yet.
    /// </summary>
    public enum HttpMethod
    {
        None,
        GET,
        POST
    }
}
