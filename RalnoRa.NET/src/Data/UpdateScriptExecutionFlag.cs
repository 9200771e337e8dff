/*
 * Describes a config entry keyed by the fixed Id "UpdateScriptExecution" and, as SecondaryId, the
 * script number passed to the constructor.
 */
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class UpdateScriptExecutionFlag : IConfig
    {
        private int _updateScriptId;

        public string Id { get { return "UpdateScriptExecution"; } }

        public string SecondaryId { get { return _updateScriptId.ToString(); } }

        public bool Deserialize(string objectString)
        {
            JsonConvert.DeserializeObject<UpdateScriptExecutionFlag>(objectString);

            return true;
        }

        public string Serialize()
        {
            // By default Json.NET writes only public properties, so the output holds Id and
            // SecondaryId but not the private field.
            return JsonConvert.SerializeObject(this);
        }

        public UpdateScriptExecutionFlag(int updateScriptId)
        {
            _updateScriptId = updateScriptId;
        }
    }
}
