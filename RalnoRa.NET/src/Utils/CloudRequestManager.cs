using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using RalnoRa.Utils.CloudSync;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Plain requests to the cloud server (the TaltaNex account of CloudRequestManagerBase), such
    /// as handing it an exported SAF-T file.
    /// </summary>
    internal class CloudRequestManager : CloudRequestManagerBase
    {
        const string _endPointUploadSaft = "api/saft/upload";

        /// <summary>
        /// Sends the SAF-T file of the period [periodStart, periodEnd], exported at exportDate, as a
        /// multipart form (periodStart, periodEnd, exportDate in ISO 8601, file). False when the
        /// file is missing, the login is refused or the server does not accept the file.
        /// </summary>
        public async Task<bool> UploadSaftFile(DateTime periodStart, DateTime periodEnd, DateTime exportDate, string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                Log.Write("SAF-T upload: file not found " + filePath);
                return false;
            }

            if (!await Login().ConfigureAwait(false))
            {
                return false;
            }

            try
            {
                using (var handler = new HttpClientHandler { CookieContainer = CookieContainer, UseCookies = true })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(5) })
                using (var form = new MultipartFormDataContent())
                using (var file = new ByteArrayContent(File.ReadAllBytes(filePath)))
                {
                    form.Add(new StringContent(periodStart.ToString("o", CultureInfo.InvariantCulture)), "periodStart");
                    form.Add(new StringContent(periodEnd.ToString("o", CultureInfo.InvariantCulture)), "periodEnd");
                    form.Add(new StringContent(exportDate.ToString("o", CultureInfo.InvariantCulture)), "exportDate");
                    form.Add(file, "file", Path.GetFileName(filePath));

                    HttpResponseMessage response = await client.PostAsync(CreateUriBuilder(_endPointUploadSaft).Uri, form).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.Write("SAF-T upload refused: " + (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }
    }
}
