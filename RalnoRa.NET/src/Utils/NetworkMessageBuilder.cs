using System.Linq;
using System.Text;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Builds text messages in the form id[NP]name[EQ]value...[EOM].
    /// </summary>
    public class NetworkMessageBuilder
    {
        private StringBuilder msgBuilder;

        public NetworkMessageBuilder()
        {
            msgBuilder = new StringBuilder();
        }

        /// <summary>
        /// Identifica a mensagem com um certo nome a ser processado
        /// pelo servidor remoto. [todas] as mensagens devem ser
        /// identificadas antes de todos os parametros.
        /// </summary>
        /// <param name="identifier">Nome da mensagem</param>
        public void IdentifyMessage(string identifier)
        {
            // Only the first call, on an empty builder, takes effect; calling after a parameter is
            // silently ignored.
            if (msgBuilder.Length == 0)
            {
                msgBuilder.Append(identifier);
            }
        }

        /// <summary>
        /// Adiciona um parametro à mensagem que está a ser construida
        /// </summary>
        /// <param name="parameter">Nome do parametro</param>
        /// <param name="value">Valor do parametro</param>
        public void AddMessageParameter(string parameter, string value)
        {
            // Values are not escaped; a value containing "[NP]", "[EQ]" or "[EOM]" breaks the
            // parsing on the other side.
            msgBuilder.Append("[NP]");
            msgBuilder.Append(parameter);
            msgBuilder.Append("[EQ]");
            msgBuilder.Append(value);
        }

        /// <summary>
        /// Adiciona um parametro à mensagem que está a ser construida
        /// com um valor de um tipo básico
        /// </summary>
        /// <param name="parameter">Nome do parametro</param>
        /// <param name="value">Valor do parametro</param>
        public void AddMessageParameter(string parameter, int value)
        {
            // Uses the current culture's integer format.
            AddMessageParameter(parameter, value.ToString());
        }

        /// <summary>
        /// Determina que a mensagem está concluída.
        /// Nenhuma mensagem será identificada depois deste método
        /// ser chamado.
        /// </summary>
        public void EndMessage()
        {
            // Nothing prevents adding parameters after the end marker or calling this twice.
            msgBuilder.Append("[EOM]");
        }

        /// <summary>
        /// devolve a mensagem construída como uma string
        /// </summary>
        /// <returns>Mensagem construída</returns>
        public override string ToString()
        {
            return msgBuilder.ToString();
        }
    }
}
