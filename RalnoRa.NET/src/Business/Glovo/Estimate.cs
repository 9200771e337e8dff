/*
 * Describes the JSON shapes of the Glovo order API and the typed calls bound to its endpoints.
 * Each call class passes an Endpoint to GlovoJson and sets Request. GlovoComunication.HttpRequest
 * then reads that Endpoint, either serializes Request or formats its Id, Limit and Offset into the
 * URL, and fills Response from the reply. Request classes extend GlovoPost, whose JsonIgnore'd
 * members never appear in a body. Properties keep lower-case names, so Newtonsoft writes them
 * under exactly these JSON keys.
 */
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Plugins;

namespace RalnoRa.Business.Glovo
{
    class Total
    {
        public string amount { get; set; }
        public string currency { get; set; }
    }

    class Address
    {
        public string type { get; set; }
        public string lat { get; set; }
        public string lon { get; set; }
        public string label { get; set; }
    }


    /// <summary>
    /// Adds contact and delivery details to Address; estimates send plain Address, while created
    /// and fetched orders use FullAddress.
    /// </summary>
    class FullAddress: Address
    {
        public string details { get; set; }
        public string contactPhone { get; set; }
        public string contactPerson { get; set; }
        public string instructions { get; set; }
    }

    class Reference
    {
        public string id { get; set; }        
    }
    class Order
    {
        public string id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string scheduleTime { get; set; }
        public List<FullAddress> addresses { get; set; }
        public string state { get; set; }       
        public Reference reference { get; set; }        
    }

    class EstimateRequest : GlovoPost
    {
        public string scheduleTime { get; set; }
        public string description { get; set; }
        public List<Address> addresses { get; set; }
    }

    class EstimateResponse
    {
        public Total total { get; set; }
    }

    class Estimate : GlovoJson<EstimateRequest, EstimateResponse>
    {
        /// <summary>
        /// A null argument becomes an empty request, so Request is never null when the call is
        /// sent.
        /// </summary>
        public Estimate(EstimateRequest request = null) : base(Endpoint.EstimatePrice)
        {
            Request = (request == null) ? new EstimateRequest() : request;
        }
    }

    class CreateOrderRequest : GlovoPost
    {
        public string scheduleTime { get; set; }
        public string description { get; set; }        
        public Reference reference { get; set; }
        public List<FullAddress> addresses { get; set; }
    }

    class CreateOrderResponse
    {
        public string id { get; set; }
        public string code { get; set; }
        public string state { get; set; }
        public string scheduleTime { get; set; }
        public string description { get; set; }        
        public Reference reference { get; set; }
        /// <summary>
        /// Typed as the base Address, so any contact fields in the reply are not kept.
        /// </summary>
        public List<Address> addresses { get; set; }

    }
    class CreateOrder : GlovoJson<CreateOrderRequest, CreateOrderResponse>
    {
        public CreateOrder(CreateOrderRequest request = null) : base(Endpoint.CreateOrder)
        {
            Request = (request == null) ? new CreateOrderRequest() : request;
        }
    }

    class GetOrder : GlovoJson<GlovoPost, Order>
    {
        /// <summary>
        /// Sends no body: only the id is used, formatted into the order URL; an empty id stops the
        /// call with "No id defined".
        /// </summary>
        public GetOrder(string id) : base(Endpoint.GetOrder)
        {
            Request = new GlovoPost
            {
                Id = id
            };
        }
    }

    class GetOrders : GlovoJson<GlovoPost, List<Order>>
    {
        /// <summary>
        /// Limit must be above zero; for example, limit 20 and offset 40 request
        /// "/b2b/orders?limit=20&amp;offset=40", and the reply is read as a JSON array.
        /// </summary>
        public GetOrders(int limit, int offset) : base(Endpoint.GetOrders)
        {
            Request = new GlovoPost
            {
                Limit = limit,
                Offset = offset
            };
        }
    }
}
