/*
 * Turns a method name and a RestResponse into a returned Exception.
 */
using System;
using RestSharp;

namespace RalnoRa.Service.Safe.Client
{
    public delegate Exception ExceptionFactory(string methodName, RestResponse response);
}
