/*
 * Keeps one WebSocket connection to the cloud sync endpoint and carries many conversations over it
 * with MessagePack-encoded CloudMessage objects. Outgoing messages go into one shared queue that a
 * sender loop drains. A receiver loop rebuilds each incoming message and passes it either to the
 * session queue of a waiting RequestSync call or to handlers that answer server requests for
 * dashboards, widgets and user checks. ConnectWebSocket runs one call at a time and replaces the
 * socket and its cancellation source before starting both loops. A keep-alive task started by
 * Connect sleeps on a reset event, which the receiver or a failed connect signals, and then
 * reconnects.
 */
using MessagePack;
using RalnoRa.Utils.Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RalnoRa.CloudSync;
using RalnoRa.GC.Widgets;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Utils.CloudSync
{
    internal class CloudWebSocketRequestManager : CloudRequestManagerBase
    {
        /// <summary>
        /// Relative path given to CreateUriBuilder; ConnectWebSocket then swaps the URI scheme for
        /// WebSocketScheme.
        /// </summary>
        const string _endPointConnectWebSocket = "api/sync/connect";
        /// <summary>
        /// 4096 bytes, used for the socket's own send and receive buffers and for the receiver
        /// loop's buffer.
        /// </summary>
        const int _4KB = 4 * 1024;
        /// <summary>
        /// FIFO queue of outgoing messages filled by every caller and handler; only
        /// StartSendingCloudRequests takes from it, so anything added while disconnected waits for
        /// the next sender loop.
        /// </summary>
        readonly BlockingCollection<CloudMessage> _sendRequests;
        /// <summary>
        /// Inbound queues keyed by SessionId; each RequestSync registers one for the length of its
        /// enumeration so the receiver can route replies to it.
        /// </summary>
        readonly ConcurrentDictionary<Guid, BlockingCollection<CloudMessage>> _receiveRequests;
        readonly ICloudDashboardService _dashboardService;
        /// <summary>
        /// One-slot semaphore so only one ConnectWebSocket call at a time checks and replaces the
        /// socket.
        /// </summary>
        readonly SemaphoreSlim _connectLock;
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne of the keep-alive loop.
        /// </summary>
        readonly AutoResetEvent _keepAliveResetEvent;
        ClientWebSocket _clientWebSocket;
        /// <summary>
        /// ConnectWebSocket cancels and replaces this before each new socket. The sender loop keeps
        /// the token it started with, while the receiver loop reads this field on every pass.
        /// </summary>
        CancellationTokenSource _websocketCancellationToken;        
        /// <summary>
        /// Set by Connect and cleared by Disconnect; while it is false the keep-alive loop stops
        /// retrying and exits.
        /// </summary>
        bool _keepAlive;
        /// <summary>
        /// True when the latest connect attempt was rejected with HTTP 409; the keep-alive loop
        /// then waits 5 minutes instead of 5 seconds before the next retry.
        /// </summary>
        bool _conflict;

        public CloudWebSocketRequestManager() : base()
        {
            _sendRequests = new BlockingCollection<CloudMessage>(new ConcurrentQueue<CloudMessage>());
            _receiveRequests = new ConcurrentDictionary<Guid, BlockingCollection<CloudMessage>>();
            // The dashboard service is looked up once here and reused by the dashboard and widget
            // handlers.
            _dashboardService = Framework.Services.CloudDashboardService.GetService("ICloudDashboardService");
            _connectLock = new SemaphoreSlim(1,1);
            _keepAliveResetEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// The returned bool only reflects the first attempt on the last line. The background task
        /// handles later reconnects. A failed attempt inside its retry loop also sets the event,
        /// but the next wait then returns at once, sees the open socket and goes back to waiting.
        /// </summary>
        public async Task<bool> Connect()
        {
            _keepAlive = true;
            var _ = Task.Run(async () =>
            {
                while (_keepAlive)
                {
                    // Blocks a thread-pool thread until the receiver loop ends or a connect
                    // attempt fails.
                    _keepAliveResetEvent.WaitOne();
                    // A healthy socket means the signal is stale, so the loop goes back to
                    // waiting.
                    if (_keepAlive && _clientWebSocket?.State == WebSocketState.Open && _websocketCancellationToken.IsCancellationRequested == false)
                    {
                        continue;
                    }
                    // Retries until a connect succeeds or Disconnect clears _keepAlive.
                    while (_keepAlive && await ConnectWebSocket() == false)
                    {
                        if (_conflict)
                        {
                            await Task.Delay(TimeSpan.FromMinutes(5));
                        }
                        else
                        {
                            await Task.Delay(TimeSpan.FromSeconds(5));
                        }
                    }
                }
            });
            return await ConnectWebSocket();
        }

        /// <summary>
        /// Checks only the socket state, not whether the current cancellation source has been
        /// cancelled.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _clientWebSocket != null && _clientWebSocket.State == WebSocketState.Open;
            }
        }

        /// <summary>
        /// _keepAlive is cleared first so the keep-alive loop, woken when the cancelled receiver
        /// breaks out, does not reconnect. Cancelling the token ends the sender's Take and the
        /// receiver's ReceiveAsync. Errors from the close handshake are ignored.
        /// </summary>
        public async Task Disconnect()
        {
            _keepAlive = false;
            _websocketCancellationToken?.Cancel();
            try
            {
                if (_clientWebSocket != null)
                {
                    await _clientWebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Client requested to stop", CancellationToken.None);
                }
            }
            catch { }

            while (_sendRequests.TryTake(out _));

            // Ends every pending session queue so no RequestSync keeps a registered queue.
            // Clearing the map makes later replies for those sessions go to
            // ProcessReceivedMessage.
            foreach (var request in _receiveRequests.Values)
            {
                request.CompleteAdding();
                request.Dispose();
            }
            _receiveRequests.Clear();
        }

        /// <summary>
        /// Yields batches of (action, entity) for T. Trace of the server replies SyncStarted,
        /// EntitiesSync, EntitiesSync, SyncEnded: messageKind stays SyncStarted, two batches are
        /// yielded, and SyncEnded ends the loop. If login or connection fails, the stream is empty.
        /// </summary>
        public async IAsyncEnumerable<IEnumerable<(CloudSyncAction Action, T Entity)>>
            RequestSync<T>()
        {
            if ((await Login().ConfigureAwait(false))
                && (await ConnectWebSocket().ConfigureAwait(false)))
            {
                // The request body is only the entity kind, for example CloudEntityKind.Item when
                // T is ItemBE.
                var data = MessagePackSerializer.Serialize(GetCloudSyncEntityKind<T>(), CloudMessage.CloudMessageSerializerOptions);
                var sessionId = Guid.NewGuid();
                // Captured from the socket that is open now; a reconnect or Disconnect cancels it,
                // Take then throws, and the finally block runs.
                var syncToken = _websocketCancellationToken.Token;

                var cloudRequest = new CloudMessage
                {
                    MessageKind = CloudMessageKind.RequestSync,
                    SessionId = sessionId,
                    Data = data
                };

                var receiveRequest = new BlockingCollection<CloudMessage>(new ConcurrentQueue<CloudMessage>());
                
                try
                {
                    // The queue is registered before the request is queued, so the receiver cannot
                    // get a reply before its session queue exists.
                    if (_receiveRequests.TryAdd(sessionId, receiveRequest) == false)
                    {
                        yield break;
                    }

                    // This start value keeps the loop going until the first reply that is not a
                    // batch.
                    var messageKind = CloudMessageKind.SyncStarted;
                    _sendRequests.Add(cloudRequest);
                    do
                    {
                        cloudRequest = receiveRequest.Take(syncToken);

                        if(cloudRequest.MessageKind == CloudMessageKind.EntitiesSync)
                        {
                            IEnumerable<(CloudSyncAction Action, T Entity)> batch;
                            try
                            {
                                // A batch that fails to deserialize is reported and yielded as
                                // empty, so the consumer still gets one item per EntitiesSync
                                // message.
                                batch = MessagePackSerializer.Deserialize<IEnumerable<(CloudSyncAction, T)>>(cloudRequest.Data, CloudMessage.CloudMessageSerializerOptions);
                            }
                            catch (Exception ex)
                            {
                                batch = Enumerable.Empty<(CloudSyncAction Action, T Entity)>();
                                CloudSyncService.Instance.NotifyError(ex.Message, ex, CloudSyncServiceCategory.Synchronization);
                            }                                                        
                            yield return batch;
                            // continue jumps to the while condition without updating messageKind,
                            // so a batch never ends the loop.
                            continue;
                        }
                        else if(cloudRequest.MessageKind == CloudMessageKind.SyncError)
                        {
                            LogError(cloudRequest.Data);
                        }
                        else if(cloudRequest.MessageKind == CloudMessageKind.AlreadyConnected)
                        {
                            CloudSyncService.Instance.NotifyImportant(Language.Translate(46428), CloudSyncServiceCategory.Synchronization);
                        }
                        else if (cloudRequest.MessageKind == CloudMessageKind.SyncEnded)
                        {
                            receiveRequest.CompleteAdding();
                        }
                        // Every kind other than EntitiesSync is stored here, and any value other
                        // than SyncStarted ends the loop, including SyncError and
                        // AlreadyConnected.
                        messageKind = cloudRequest.MessageKind;
                    } while (messageKind == CloudMessageKind.SyncStarted && _clientWebSocket.State == WebSocketState.Open);
                }
                finally
                {
                    // Runs on normal end, on Take throwing, or when the consumer disposes the
                    // enumerator early; after removal, replies for this session are handled as
                    // server requests.
                    _receiveRequests.TryRemove(sessionId, out _);
                    receiveRequest?.Dispose();
                }
            }
        }

        /// <summary>
        /// Both Login and ConnectWebSocket are always awaited, unlike RequestSync, which skips the
        /// connect when login fails.
        /// </summary>
        public async Task SendSyncStatus<T>(List<(Guid Id, bool Status)> batchStatus)
        {
            bool loggedIn = await Login().ConfigureAwait(false);
            bool webSocketConected = await ConnectWebSocket().ConfigureAwait(false);            
            if (loggedIn && webSocketConected)
            {
                // Payload is the tuple (entity kind, list of id/status pairs).
                var data = MessagePackSerializer.Serialize((GetCloudSyncEntityKind<T>(), batchStatus), CloudMessage.CloudMessageSerializerOptions);
                var cloudRequest = new CloudMessage
                {
                    MessageKind = CloudMessageKind.EntitiesSyncResult,
                    Data = data
                };

                // Only queues the message, so the method returns before anything is sent; when not
                // connected nothing is queued and no error is raised.
                _sendRequests.Add(cloudRequest);
            }
        }

        async Task StartSendingCloudRequests()
        {
            // Capturing the token ties this loop to the cancellation source that existed when it
            // started.
            var token = _websocketCancellationToken.Token;
            while (!_sendRequests.IsAddingCompleted && _clientWebSocket.State == WebSocketState.Open && token.IsCancellationRequested == false)
            {
                CloudMessage request = null;
                try
                {
                    // Take throws on cancellation; the exception is swallowed, request stays null,
                    // and the loop condition is checked again.
                    request = _sendRequests.Take(token);
                }
                catch { }

                if (request != null)
                {
                    try
                    {
                        var data = MessagePackSerializer.Serialize(request, CloudMessage.CloudMessageSerializerOptions);
                        // The send is abandoned after 10 seconds or when the socket's token is
                        // cancelled, whichever comes first.
                        var timeoutTokenSource = CreateLinkedTimeoutTokenSource(TimeSpan.FromSeconds(10));
                        await _clientWebSocket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, endOfMessage: true, timeoutTokenSource.Token).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (_websocketCancellationToken.IsCancellationRequested == false)
                        {
                            // A failed message is added again at the back of the queue, behind
                            // messages queued after it, unless the socket is being cancelled.
                            _sendRequests.TryAdd(request);
                        }
                        CloudSyncService.Instance.NotifyError($"Failed to send CloudRequest through WebSocket", ex, CloudSyncServiceCategory.Synchronization);
                    }
                }
                request = null;
            }
        }

        /// <summary>
        /// Reassembles messages from 4 KB reads. For example, a 10,000-byte message read as 4096,
        /// 4096 and 1808 bytes: the first two reads go into the MemoryStream, and the last read is
        /// appended before ToArray returns all 10,000 bytes.
        /// </summary>
        async Task StartReceivingCloudRequests()
        {
            var buffer = WebSocket.CreateClientBuffer(_4KB, _4KB);
            MemoryStream receivedMessage = null;
            while (_clientWebSocket.State == WebSocketState.Open && _websocketCancellationToken.IsCancellationRequested == false)
            {
                WebSocketReceiveResult result;
                try
                {
                    result = await _clientWebSocket.ReceiveAsync(buffer, _websocketCancellationToken.Token);
                }
                catch (Exception ex)
                {
                    // Any receive failure, cancellation included, wakes the keep-alive loop and
                    // ends this loop.
                    CloudSyncService.Instance.NotifyError(ex.Message, ex, CloudSyncServiceCategory.Synchronization);
                    _keepAliveResetEvent.Set();
                    break;
                }                

                if (result.MessageType == WebSocketMessageType.Close)
                {
                    CloudSyncService.Instance.NotifyWarning("WebSocket connection closed by server", CloudSyncServiceCategory.Synchronization);
                    // Completes the close handshake from this side before waking the keep-alive
                    // loop to reconnect.
                    await _clientWebSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Close requested by server", _websocketCancellationToken.Token);
                    _keepAliveResetEvent.Set();
                    break;
                }

                if (result.EndOfMessage == false)
                {
                    receivedMessage ??= new MemoryStream();
                    receivedMessage.Write(buffer.Array, 0, result.Count);
                }
                else
                {
                    byte[] message;
                    if(receivedMessage == null)
                    {
                        message = new byte[result.Count];
                        // Copied because the shared buffer is overwritten by the next receive.
                        Buffer.BlockCopy(buffer.Array, 0, message, 0, result.Count);
                    }
                    else
                    {
                        receivedMessage.Write(buffer.Array, 0, result.Count);
                        message = receivedMessage.ToArray();
                        // Reset so the next message starts with a new stream.
                        receivedMessage = null;                        
                    }

                    var syncMessage = MessagePackSerializer.Deserialize<CloudMessage>(message, CloudMessage.CloudMessageSerializerOptions);
                    // Messages for an active RequestSync session go to its queue. All others are
                    // treated as server requests and run on the thread pool, so handling them does
                    // not delay later receives.
                    if (_receiveRequests.ContainsKey(syncMessage.SessionId))
                    {
                        if (_receiveRequests.TryGetValue(syncMessage.SessionId, out BlockingCollection<CloudMessage> batchBlockingCollection))
                        {
                            batchBlockingCollection.Add(syncMessage);
                        }
                    }
                    else
                    {
                        _ = Task.Run(() => ProcessReceivedMessage(syncMessage).ConfigureAwait(false));
                    }
                }
            }
        }

        /// <summary>
        /// If the socket is already open, returns true and leaves everything as is. If login fails,
        /// returns false without signalling the keep-alive loop. Otherwise builds a new socket,
        /// connects, and on success starts both loops.
        /// </summary>
        async Task<bool> ConnectWebSocket()
        {
            // Reset before waiting for the lock, so a 409 only affects the retry delay after the
            // attempt that received it.
            _conflict = false;
            await _connectLock.WaitAsync().ConfigureAwait(false);
            var builder = CreateUriBuilder(_endPointConnectWebSocket);
            builder.Scheme = WebSocketScheme;
            try
            {
                bool isConnected = _clientWebSocket?.State == WebSocketState.Open;
                if (isConnected == false)
                {
                    const int bufferSize = _4KB;

                    // Cancelling the old source stops the loops of the old socket; errors from
                    // cancelling or disposing it are ignored.
                    if(_websocketCancellationToken != null)
                    {
                        try
                        {
                            if (_websocketCancellationToken.IsCancellationRequested == false)
                            {
                                _websocketCancellationToken.Cancel();
                            }
                            _websocketCancellationToken.Dispose();
                        }
                        catch { }
                    }

                    // The new source must exist before the connect below, because
                    // CreateLinkedTimeoutTokenSource reads this field.
                    _websocketCancellationToken = new CancellationTokenSource();
                    _clientWebSocket?.Dispose();
                    _clientWebSocket = new ClientWebSocket();
                    // Shares the base class cookie container, so cookies set during Login are sent
                    // with the WebSocket handshake.
                    _clientWebSocket.Options.Cookies = CookieContainer;
                    _clientWebSocket.Options.UseDefaultCredentials = false;
                    _clientWebSocket.Options.SetBuffer(bufferSize, bufferSize);

                    // Login is awaited while the lock is held, so concurrent callers wait for both
                    // login and connect.
                    bool loggedIn = await Login().ConfigureAwait(false);
                    if (loggedIn)
                    {
                        try
                        {
                            var timeoutTokenSource = CreateLinkedTimeoutTokenSource(TimeSpan.FromSeconds(10));
                            await _clientWebSocket.ConnectAsync(builder.Uri, timeoutTokenSource.Token).ConfigureAwait(false);
                            CloudSyncService.Instance.NotifySynchronization("WebSocket connected.", CloudSyncServiceCategory.Login);
                            isConnected = true;
                        }
                        catch (WebSocketException ex)
                        {
                            isConnected = false;
                            // HTTP 409 from the handshake is treated as the credentials being in
                            // use elsewhere; other WebSocket failures only set isConnected to
                            // false, with no notification.
                            if (ex.InnerException is WebException webEx && webEx.Response is HttpWebResponse httpWebResponse)
                            {
                                if (httpWebResponse.StatusCode == HttpStatusCode.Conflict)
                                {
                                    _conflict = true;
                                    CloudSyncService.Instance.NotifyWarning("WebSocket conflict, current credentials in use by another application.", CloudSyncServiceCategory.Login);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            isConnected = false;
                            CloudSyncService.Instance.NotifyError($"Failed to connect WebSocket", ex, CloudSyncServiceCategory.Login);
                        }

                        if (isConnected)
                        {
                            // Each socket gets its own receiver and sender loop, both running
                            // until its token is cancelled or it stops being open.
                            _ = Task.Run(() => StartReceivingCloudRequests().ConfigureAwait(false));
                            _ = Task.Run(() => StartSendingCloudRequests().ConfigureAwait(false));
                        }
                        else
                        {
                            // Wakes the keep-alive loop so it retries after a failed connect.
                            _keepAliveResetEvent.Set();
                        }
                    }
                }
                return isConnected;
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError(ex.Message, ex, CloudSyncServiceCategory.Login);
                Log.Write(ex);
                return false;
            }
            finally
            {
                _connectLock.Release();
            }
        }

        private CancellationTokenSource CreateLinkedTimeoutTokenSource(TimeSpan timeout)
        {
            // The linked source cancels when either the socket's token or the timer fires first;
            // with 10 seconds, a socket cancelled after 3 seconds stops the call at 3 seconds.
            return CancellationTokenSource.CreateLinkedTokenSource(_websocketCancellationToken.Token, new CancellationTokenSource(timeout).Token);
        }

        /// <summary>
        /// Dispatches server-initiated requests by kind; unknown kinds are only reported.
        /// </summary>
        async Task ProcessReceivedMessage(CloudMessage request)
        {
            switch (request.MessageKind)
            {
                case CloudMessageKind.RequestEntity:
                    await ProcessRequestEntity(request);
                    break;
                case CloudMessageKind.ValidateEntity:
                    await ProcessRequestValidateEntity(request);
                    break;                    
                default:
                    CloudSyncService.Instance.NotifyError($"Can't process RequestEntity of kind {request.MessageKind}", CloudSyncServiceCategory.Synchronization);
                    break;
            }
        }

        async Task ProcessRequestEntity(CloudMessage request)
        {
            (CloudEntityKind entity, byte[] requestData) = MessagePackSerializer.Deserialize<(CloudEntityKind, byte[])>(request.Data, CloudMessage.CloudMessageSerializerOptions);
            switch (entity)
            {
                case CloudEntityKind.Dashboard:
                    await ProcessRequestDashboards(request.SessionId).ConfigureAwait(false);
                    break;
                case CloudEntityKind.Widget:
                    try
                    {
                        (string widgetId, Dictionary<string, string> widgetParameters) = MessagePackSerializer.Deserialize<(string, Dictionary<string, string>)>(requestData, CloudMessage.CloudMessageSerializerOptions);  
                        ProcessRequestWidget(request.SessionId, widgetId, widgetParameters);
                    }
                    catch(Exception ex)
                    {
                        CloudSyncService.Instance.NotifyError("Error deserializing widget request", ex, CloudSyncServiceCategory.Synchronization);
                    }
                    break;
                default:
                    CloudSyncService.Instance.NotifyError($"Can't process RequestEntity of kind {entity}", CloudSyncServiceCategory.Synchronization);
                    break;
            }
        }

        async Task ProcessRequestValidateEntity(CloudMessage request)
        {
            (CloudEntityKind entity, byte[] requestData) = MessagePackSerializer.Deserialize<(CloudEntityKind, byte[])>(request.Data, CloudMessage.CloudMessageSerializerOptions);
            if (entity == CloudEntityKind.User)
            {
                await ProcessRequestValidadeEntityUser(request, requestData);
            }
            else
            {
                CloudSyncService.Instance.NotifyError($"Can't process CloudRequest of kind {request.MessageKind} and Entity {entity}", CloudSyncServiceCategory.Synchronization);
            }           
        }

        /// <summary>
        /// Authenticated when the user exists and either has a null or whitespace password, or the
        /// stored Password equals the sent HashedPassword with an ordinal comparison. The reply
        /// (User, bool) reuses the request's SessionId.
        /// </summary>
        async Task ProcessRequestValidadeEntityUser(CloudMessage request, byte[] data)
        {
            await Task.Run(() =>
            {
                var dashboardUserInfo = MessagePackSerializer.Deserialize<Framework.CloudDashboard.CloudDashboarUserAuthInfo>(data, CloudMessage.CloudMessageSerializerOptions);
                var userProvider = new UserProvider();
                var user = userProvider.Get(dashboardUserInfo.UserId);

                var userAuthenticated = user != null && (string.IsNullOrWhiteSpace(user.Password) || user.Password.Equals(dashboardUserInfo.HashedPassword));

                var responseData = MessagePackSerializer.Serialize((CloudEntityKind.User, userAuthenticated), CloudMessage.CloudMessageSerializerOptions);
                var sendRequest = new CloudMessage { MessageKind = CloudMessageKind.SendEntity, Data = responseData, SessionId = request.SessionId };
                try
                {
                    // An exception from Add is swallowed, so in that case no reply is queued.
                    _sendRequests.Add(sendRequest);
                }
                catch { }                
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// connectionId is the incoming request's SessionId and is sent back so the server can
        /// match the answer.
        /// </summary>
        async Task ProcessRequestDashboards(Guid connectionId)
        {
            await Task.Run(() =>
            {
                var cloudDashboards = _dashboardService.GetDashboards();
                var data = MessagePackSerializer.Serialize((CloudEntityKind.Dashboard, cloudDashboards), CloudMessage.CloudMessageSerializerOptions);
                var sendRequest = new CloudMessage { MessageKind = CloudMessageKind.SendEntity, SessionId = connectionId, Data = data };
                _sendRequests.Add(sendRequest);
            }).ConfigureAwait(false);
        }

        void ProcessRequestWidget(Guid sessionId, string widgetId, Dictionary<string, string> parameters)
        {
            // An unknown widget id is answered with a SyncError message holding a text description
            // instead of a widget.
            var widget = _dashboardService.GetWidget(widgetId);
            if (widget == null)
            {
                var errorMsg = new CloudMessage
                {
                    MessageKind = CloudMessageKind.SyncError,
                    SessionId = sessionId,
                    Data = MessagePackSerializer.Serialize("Widget with id " + widgetId + " not found", CloudMessage.CloudMessageSerializerOptions)
                };
                _sendRequests.Add(errorMsg);
                return;
            }
            // Refresh runs on the calling thread after the merged parameters are applied, so the
            // JSON reflects the cloud's values.
            widget.SetParameters(MergeCloudWidgetParameters(parameters, widget));
            widget.Refresh();         
            
            var jsonSettings = new JsonSerializerSettings()
            {
                ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver()
                {
                    NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    {
                        ProcessDictionaryKeys = false
                    }
                },
            };
            string json = JsonConvert.SerializeObject(widget, jsonSettings);

            var data = MessagePackSerializer.Serialize((CloudEntityKind.Widget, json), 
                CloudMessage.CloudMessageSerializerOptions);
            var sendRequest = new CloudMessage
            {
                MessageKind = CloudMessageKind.SendEntity,
                SessionId = sessionId,
                Data = data
            };
            try
            {
                _sendRequests.Add(sendRequest);
            }
            catch { }
        }

        /// <summary>
        /// Merges the dictionaries, giving precedence to the values provided in the first argument.
        /// </summary>
        /// <param name="parameters">The parameters sent by the Cloud</param>
        /// <param name="widget">The widget defined by the customer</param>
        private static Dictionary<string, string> MergeCloudWidgetParameters(Dictionary<string, string> parameters, ICloudWidget widget)
        {
            // With cloud parameters {"Period":"Month"} and widget values
            // {"period":"Year","Store":"1"}, the result is {"Period":"Month","Store":"1"} because
            // keys compare case-insensitively. Cloud keys that differ only by case make this
            // constructor throw ArgumentException.
            var mergedParameters = new Dictionary<string, string>(parameters, StringComparer.InvariantCultureIgnoreCase);
            if (widget.ParametersValues != null && widget.ParametersValues.Count > 0)
            {
                foreach (var kv in widget.ParametersValues)
                {
                    if (mergedParameters.ContainsKey(kv.Key) == false)
                    {
                        mergedParameters.Add(kv.Key, kv.Value);
                    }
                }
            }
            return mergedParameters;
        }

        void LogError(byte[] data)
        {
            // Server error details arrive as a MessagePack-encoded CloudSyncError.
            var error = MessagePackSerializer.Deserialize<CloudSyncError>(data, CloudMessage.CloudMessageSerializerOptions);
            if(error != null)
            {
                CloudSyncService.Instance.NotifyError($"Error: {error.ErrorKind} - {error.Description}", CloudSyncServiceCategory.Synchronization);
            }
        }

        /// <summary>
        /// Matches the exact type only, so subclasses and unlisted types map to
        /// CloudEntityKind.None.
        /// </summary>
        CloudEntityKind GetCloudSyncEntityKind<T>()
        {
            Type entityType = typeof(T);

            return entityType switch
            {
                _ when entityType == typeof(Entities.ItemBE) => CloudEntityKind.Item,
                _ when entityType == typeof(Entities.ItemGroupBE) => CloudEntityKind.ItemGroup,
                _ when entityType == typeof(Entities.Entity) => CloudEntityKind.Entity,
                _ when entityType == typeof(PriceTable) => CloudEntityKind.PriceTable,
                _ => CloudEntityKind.None
            };
        }
    }
}
