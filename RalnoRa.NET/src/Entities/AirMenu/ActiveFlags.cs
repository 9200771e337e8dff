/*
 * Carries an operator email, an order id and a key as three settable values, with no behaviour of
 * their own.
 */
using System;
using RalnoRa.Entities;
using RestSharp;
using Newtonsoft.Json;

namespace RalnoRa.Entities.AirMenu
{
    public class ActiveFlags
    {
        public String operatorEmail { get; set; }
        public int orderId { get; set; }
        public String key { get; set; }
    }
}
