/*
 * Returns the whole RestSharp response, so callers read both its status and its Data.
 */
using System.Collections.Generic;
using RestSharp;
using RalnoRa.Entities.TaltaNexSupportApi;

namespace RalnoRa.Interfaces
{
    public interface ICloudSupportApi
    {
        IRestResponse<List<CloudAccountOverview>> GetReportAccountOverview();
    }
}
