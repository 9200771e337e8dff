using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalnoRa.Entities.UpdatePack;

namespace RalnoRa.Business.UpdatePack
{
    /// <summary>
    /// Asks the update server which products it offers packs for and which files make up a product's pack on a
    /// platform. The server's API address is the application setting "UpdaterServerUrl" when it is set.
    /// </summary>
    public class XDUpdaterAzureClient
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly string BaseUrl = (ConfigurationManager.AppSettings["UpdaterServerUrl"] ?? "https://updater.example/api").TrimEnd('/');

        public async Task<List<UpdateProduct>> GetAvailableProducts()
        {
            var response = await Client.GetStringAsync($"{BaseUrl}/Products");
            return JsonConvert.DeserializeObject<List<UpdateProduct>>(response) ?? new List<UpdateProduct>();
        }

        public async Task<List<ProductFile>> GetFilesForProductAndOs(int productId, int operatingSystem)
        {
            var response = await Client.GetStringAsync($"{BaseUrl}/Products/{productId}/Files?operatingSystem={operatingSystem}");
            return JsonConvert.DeserializeObject<List<ProductFile>>(response) ?? new List<ProductFile>();
        }
    }
}
