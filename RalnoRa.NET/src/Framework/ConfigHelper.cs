using System;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Stores any object as JSON in the Config table (through ConfigProvider) under an id and a
    /// secondary id. The secondary id is chosen by SecondaryIdMode: empty for Type (one copy for
    /// everyone), the current user's id for User, this terminal's number for Terminal.
    /// </summary>
    public static class ConfigHelper
    {
        public static bool Save(string id, object value, SecondaryIdMode mode = SecondaryIdMode.Type)
        {
            return Save(id, SecondaryId(mode), value);
        }

        public static bool Save(string id, string secondaryId, object value)
        {
            IConfig config = value as IConfig ?? new JsonConfig(id, secondaryId, value);
            return new ConfigProvider().Save(config);
        }

        /// <summary>
        /// The stored object, or default(T) when there is none or it does not deserialize.
        /// </summary>
        public static T Load<T>(string id, SecondaryIdMode mode = SecondaryIdMode.Type)
        {
            return Load<T>(id, SecondaryId(mode), true);
        }

        /// <summary>
        /// The stored object; when there is none, default(T) if nullWhenMissing, else a new T.
        /// </summary>
        public static T Load<T>(string id, string secondaryId, bool nullWhenMissing)
        {
            var config = new JsonConfig(id, secondaryId ?? string.Empty, null);
            if (new ConfigProvider().Get(config))
            {
                try
                {
                    // A settings object reads its own stored form; anything else is JSON.
                    if (typeof(IConfig).IsAssignableFrom(typeof(T)) && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                    {
                        T value = Activator.CreateInstance<T>();
                        if (((IConfig)value).Deserialize(config.Data))
                            return value;
                    }
                    else
                    {
                        T value = JsonConvert.DeserializeObject<T>(config.Data);
                        if (value != null)
                            return value;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            return nullWhenMissing ? default(T) : Activator.CreateInstance<T>();
        }

        private static string SecondaryId(SecondaryIdMode mode)
        {
            switch (mode)
            {
                case SecondaryIdMode.User:
                    return SystemSettings.CurrentUser != null ? SystemSettings.CurrentUser.Id.ToString() : "0";
                case SecondaryIdMode.Terminal:
                    return IniFile.Terminal.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A Config row holding the JSON text of any object.
        /// </summary>
        private class JsonConfig : IConfig
        {
            public JsonConfig(string id, string secondaryId, object value)
            {
                Id = id;
                SecondaryId = secondaryId;
                Data = value == null ? null : JsonConvert.SerializeObject(value);
            }

            public string Id { get; }

            public string SecondaryId { get; }

            public string Data { get; private set; }

            public string Serialize()
            {
                return Data;
            }

            public bool Deserialize(string objectString)
            {
                Data = objectString;
                return !string.IsNullOrEmpty(objectString);
            }
        }
    }
}
