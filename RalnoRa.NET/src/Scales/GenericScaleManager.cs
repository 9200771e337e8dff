using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Scales
{
    /// <summary>
    /// The generic scales of this terminal (GenericScalesOrderConfig, in their order), read through
    /// the generic scales helper process (RalnoRa.GenericScales), which runs each scale's driver and
    /// answers on the XDGenericScalesPipe. The request is a ScaleExternalSettings as JSON; the reply
    /// is the weight, as text or as a FunctionResponse of text.
    /// </summary>
    public class GenericScaleManager
    {
        private const string HelperProcessName = "RalnoRa.GenericScales";

        /// <summary>
        /// The configured scales in their order; an empty list when none are configured.
        /// </summary>
        public static List<ScaleDriverConfig> Scales
        {
            get
            {
                var config = new GenericScalesOrderConfig();
                try
                {
                    if (new ConfigProvider().Get(config) && config.Scales != null)
                    {
                        return config.Scales;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                return new List<ScaleDriverConfig>();
            }
        }

        /// <summary>
        /// The weight of the first scale, in order, that gives one. Fails when the helper process
        /// is not running (the pipe would wait for it forever) or no scale answers.
        /// </summary>
        public FunctionResponse<string> ReadWeight()
        {
            var result = new FunctionResponse<string>(false);

            if (Process.GetProcessesByName(HelperProcessName).Length == 0)
            {
                result.AppendError("Generic Scales: " + HelperProcessName + " is not running");
                return result;
            }

            foreach (ScaleDriverConfig scale in Scales)
            {
                var request = new ScaleExternalSettings
                {
                    DriverId = scale.IdDriver,
                    ScaleGuid = scale.ScaleGuid,
                    ExecutionType = ExecutionType.ReadWeight
                };

                string reply = new XDGenericScalesPipe().SendMessage(JsonConvert.SerializeObject(request));
                if (string.IsNullOrWhiteSpace(reply))
                {
                    result.AppendError("Generic Scales: no reply from " + scale.ScaleName);
                    continue;
                }

                string weight = reply.Trim();
                if (weight.StartsWith("{"))
                {
                    FunctionResponse<string> response;
                    try
                    {
                        response = JsonConvert.DeserializeObject<FunctionResponse<string>>(weight);
                    }
                    catch (JsonException ex)
                    {
                        result.AppendError("Generic Scales: " + ex.Message);
                        continue;
                    }
                    if (response == null || !response.Success || string.IsNullOrWhiteSpace(response.ResponseData))
                    {
                        result.AppendError("Generic Scales: " + scale.ScaleName + " gave no weight");
                        continue;
                    }
                    weight = response.ResponseData;
                }

                result.Success = true;
                result.ResponseData = weight;
                return result;
            }

            return result;
        }
    }
}
