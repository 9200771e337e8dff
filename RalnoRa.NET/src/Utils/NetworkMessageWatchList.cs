/*
 * Tracks synchronous network messages until the servers they were sent to have replied.
 * WatchMessage registers a message and its server list under the message's Identifier.
 * ProcessResponse records which server sent each reply, keyed by the reply's MessageIdentifier,
 * and hands the reply to the message. It then either stops watching, when the message reports it
 * should not continue, or asks AllReplied whether every listed server's IP has answered. If so, it
 * stops watching and raises the response. StopWatching clears both static dictionaries for that
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static class NetworkMessageWatchList
    {
        /// <summary>
        /// Pairs a watched message with the server list it went to. Only the collection reference
        /// is stored, so servers added to or removed from that collection later change what
        /// AllReplied waits for.
        /// </summary>
        class NetworkMessagePackage
        {
            public ISynchronousNetworkMessage Message { get; set; }
            public ObservableCollection<ServerIdentifier> ServerList { get; set; }
        }

        /// <summary>
        /// Watched messages by identifier. A reply whose identifier is not here is discarded by
        /// ProcessResponse.
        /// </summary>
        private static Dictionary<Guid, NetworkMessagePackage> identifiableMessages = new Dictionary<Guid, NetworkMessagePackage>();
        /// <summary>
        /// Servers that have replied so far, per message identifier. A server that replies twice
        /// appears twice.
        /// </summary>
        private static Dictionary<Guid, List<ServerIdentifier>> identifiedReplies = new Dictionary<Guid, List<ServerIdentifier>>();

        /// <summary>
        /// Returns without effect while any listed server has no reply with the same IP. Example:
        /// with servers A and B, a reply from A finds no match for B and returns; the later reply
        /// from B matches both, so the message is unwatched and its response is raised.
        /// </summary>
        private static void AllReplied(NetworkMessagePackage originallySent, INetworkMessageResponse message)
        {
            // ProcessResponse always adds this key before calling, so the indexer finds it.
            var replies = identifiedReplies[message.MessageIdentifier];

            for (int j = 0; j < originallySent.ServerList.Count; j++)
            {
                bool equal = false;

                for (int i = 0; i < replies.Count; i++)
                {
                    if (replies[i].IP != originallySent.ServerList[j].IP)
                    {
                        equal = false;
                    }
                    else
                    {
                        equal = true;
                        break;
                    }
                }

                if (!equal)
                {
                    return;
                }
            }
            
            // The entry is removed before raising, so later replies for this identifier are
            // treated as unknown and dropped.
            StopWatching(originallySent.Message);
            originallySent.Message.RaiseResponse(false);
        }

        /// <summary>
        /// Call once for each incoming reply. A message registered with WatchMessage after its
        /// replies arrive never sees those replies.
        /// </summary>
        public static void ProcessResponse(INetworkMessageResponse message)
        {
            List<ServerIdentifier> res = new List<ServerIdentifier>();
            if (identifiedReplies.ContainsKey(message.MessageIdentifier))
            {
                res = identifiedReplies[message.MessageIdentifier];
            }
            else
            {
                identifiedReplies.Add(message.MessageIdentifier, new List<ServerIdentifier>());
            }

            res.Add(message.ServerIdentity);
            identifiedReplies[message.MessageIdentifier] = res;

            NetworkMessagePackage package = null;

            try
            {
                if (identifiableMessages.TryGetValue(message.MessageIdentifier, out package))
                {
                    package.Message.AddResponse(message);

                    // When the message no longer wants replies, watching stops without
                    // RaiseResponse being called.
                    if (package.Message.ContinueProcessing)
                    {
                        AllReplied(package, message);
                    }
                    else
                    {
                        StopWatching(package.Message);
                    }
                }
                else
                {
                    // For an unwatched identifier this removes the reply list created above, so
                    // late or unknown replies leave no state behind.
                    identifiableMessages.Remove(message.MessageIdentifier);
                    identifiedReplies.Remove(message.MessageIdentifier);
                }
            }
            catch (Exception ex)
            {
                // An exception from AddResponse, the reply check or RaiseResponse is logged, and
                // the message is unwatched so no further replies reach it.
                Log.Write("Couldn't process response: " + ex);
                if (package != null && package.Message != null)
                {
                    StopWatching(package.Message);
                }
            }
        }

        public static void WatchMessage(ObservableCollection<ServerIdentifier> serverList, ISynchronousNetworkMessage message)
        {
            // A second registration with the same Identifier is ignored, and the first server list
            // stays in effect.
            if (!identifiableMessages.ContainsKey(message.Identifier))
            {
                identifiableMessages.Add(message.Identifier, new NetworkMessagePackage()
                {
                    Message = message,
                    ServerList = serverList
                });
            }
        }

        public static void StopWatching(ISynchronousNetworkMessage message)
        {
            // Removing an absent key does nothing, so calling this twice, or for an unwatched
            // message, is harmless.
            identifiableMessages.Remove(message.Identifier);
            identifiedReplies.Remove(message.Identifier);
        }
    }
}
