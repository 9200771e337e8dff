using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MessagePack;
using RalnoRa.Entities;
using RalnoRa.Utils.CloudSync;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Sends the local tables to the cloud: one CloudMessage of kind TableSync per table, posted to
    /// api/sync/table after the login of the base class. The cloud answers with a TableSyncResult
    /// whose data is true once the table is stored, or with a SyncError.
    /// </summary>
    internal class CloudTableSyncRequestManager : CloudRequestManagerBase
    {
        const string _endPointTableSync = "api/sync/table";
        const string _messagePackMediaType = "application/x-msgpack";

        /// <summary>
        /// True when the cloud stored the table. Refusals and failures are notified and give false,
        /// so the rows stay pending and go again on the next run.
        /// </summary>
        public async Task<bool> SendTable(CloudSyncTable table)
        {
            if (!await Login().ConfigureAwait(false))
            {
                return false;
            }

            var request = new CloudMessage
            {
                MessageKind = CloudMessageKind.TableSync,
                SessionId = Guid.NewGuid(),
                Data = MessagePackSerializer.Serialize(table, CloudMessage.CloudMessageSerializerOptions)
            };

            try
            {
                using (var handler = new HttpClientHandler { CookieContainer = CookieContainer, UseCookies = true })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) })
                using (var content = new ByteArrayContent(MessagePackSerializer.Serialize(request, CloudMessage.CloudMessageSerializerOptions)))
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue(_messagePackMediaType);
                    var response = await client.PostAsync(CreateUriBuilder(_endPointTableSync).Uri, content).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        CloudSyncService.Instance.NotifyWarning($"Cloud refused table {table.TypeName}: {(int)response.StatusCode} {response.ReasonPhrase}", CloudSyncServiceCategory.Synchronization);
                        return false;
                    }

                    var answer = MessagePackSerializer.Deserialize<CloudMessage>(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false), CloudMessage.CloudMessageSerializerOptions);
                    if (answer.MessageKind == CloudMessageKind.SyncError)
                    {
                        var error = MessagePackSerializer.Deserialize<CloudSyncError>(answer.Data, CloudMessage.CloudMessageSerializerOptions);
                        CloudSyncService.Instance.NotifyError($"Cloud error {error.ErrorKind} on table {table.TypeName}: {error.Description}", CloudSyncServiceCategory.Synchronization);
                        return false;
                    }

                    return answer.MessageKind == CloudMessageKind.TableSyncResult
                        && answer.SessionId == request.SessionId
                        && MessagePackSerializer.Deserialize<bool>(answer.Data, CloudMessage.CloudMessageSerializerOptions);
                }
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Failed to send table {table.TypeName} to the cloud", ex, CloudSyncServiceCategory.Synchronization);
                return false;
            }
        }
    }
}
