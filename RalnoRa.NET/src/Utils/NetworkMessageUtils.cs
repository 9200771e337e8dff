using System;
using System.Collections.Generic;

using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static class NetworkMessageUtils
    {
        /// <summary>
        /// Empty pieces are dropped, so leading "[NP]" markers or empty values do not create
        /// entries; the first piece is the identifier.
        /// </summary>
        public static string[] GetMessageParameters(string message)
        {
            return message.Split(new string[] { "[NP]" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// With RemoveEmptyEntries, "name[EQ]" gives a single element, so callers must check the
        /// length before reading the value.
        /// </summary>
        public static string[] GetMessageKeyValue(string messageLine)
        {
            return messageLine.Split(new string[] { "[EQ]" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Queue que contém todas as mesagens que foram enviadas para o ecrã de reserva para mostrar mensagens.
        /// </summary>
        public static TimedBlockingQueue<Guid> MessageIdentificationQueue = new TimedBlockingQueue<Guid>();

    }
}
