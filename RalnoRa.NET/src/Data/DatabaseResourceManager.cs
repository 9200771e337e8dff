using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Keeps resources (pictures, archived files) in the table DatabaseResources, keyed by Guid.
    /// A byte array is stored as it is, a picture as its image file (PNG when it has no format of
    /// its own), a string as UTF-8 and any other content as JSON. The outcome of the last Save
    /// or Delete is left in Result.
    /// </summary>
    public class DatabaseResourceManager
    {
        public enum ResultCode
        {
            OK = 0,
            /// <summary>The content is larger than the MySQL server accepts (max_allowed_packet).</summary>
            MySqlFileSize = 1,
            Error = 2
        }

        private const string TableName = "DatabaseResources";
        private const int MySqlErrorPacketTooLarge = 1153;

        private readonly DbUniversal _currentDb;

        public static ResultCode Result { get; private set; }

        public DatabaseResourceManager()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DatabaseResourceManager(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The content stored under id, or default(T) when there is none.
        /// </summary>
        public T Get<T>(Guid id)
        {
            DataRow row = _currentDb.GetDataRow("SELECT Content FROM " + TableName + " WHERE Id = @p_id",
                _currentDb.CreateParameter("@p_id", id.ToString()));
            if (row == null || row.IsNull("Content"))
                return default(T);

            return FromBytes<T>((byte[])row["Content"]);
        }

        public bool Exists(Guid id)
        {
            return _currentDb.GetDataRow("SELECT Id FROM " + TableName + " WHERE Id = @p_id",
                _currentDb.CreateParameter("@p_id", id.ToString())) != null;
        }

        /// <summary>
        /// Writes the resource: inserted when isNew (or when there is no row to update), updated
        /// otherwise.
        /// </summary>
        public bool Save<T>(Resource<T> resource, bool isNew)
        {
            try
            {
                byte[] content = ToBytes(resource.Content);
                IDbDataParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_id", resource.Id.ToString()),
                    _currentDb.CreateParameter("@p_content", (object)content ?? DBNull.Value),
                    _currentDb.CreateParameter("@p_managerVersion", resource.ManagerVersion)
                };

                int rows = 0;
                if (!isNew)
                    rows = _currentDb.ExecuteCommand("UPDATE " + TableName + " SET Content = @p_content, ManagerVersion = @p_managerVersion WHERE Id = @p_id", parameters);
                if (isNew || rows == 0 && !Exists(resource.Id))
                    _currentDb.ExecuteCommand("INSERT INTO " + TableName + " (Id, Content, ManagerVersion) VALUES (@p_id, @p_content, @p_managerVersion)", parameters);

                Result = ResultCode.OK;
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Result = IsPacketTooLarge(ex) ? ResultCode.MySqlFileSize : ResultCode.Error;
                return false;
            }
        }

        /// <summary>
        /// Removes the resource stored under id; T names the kind of content, as in Get and Save.
        /// </summary>
        public bool Delete<T>(Guid id)
        {
            try
            {
                _currentDb.ExecuteCommand("DELETE FROM " + TableName + " WHERE Id = @p_id", _currentDb.CreateParameter("@p_id", id.ToString()));
                Result = ResultCode.OK;
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Result = ResultCode.Error;
                return false;
            }
        }

        private static bool IsPacketTooLarge(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                var mySqlException = e as MySqlConnector.MySqlException;
                if (mySqlException != null && mySqlException.Number == MySqlErrorPacketTooLarge)
                    return true;
                if (e.Message != null && e.Message.IndexOf("max_allowed_packet", StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        private static byte[] ToBytes(object content)
        {
            if (content == null)
                return null;
            if (content is byte[])
                return (byte[])content;
            if (content is string)
                return Encoding.UTF8.GetBytes((string)content);

            var image = content as Image;
            if (image != null)
            {
                using (var stream = new MemoryStream())
                {
                    ImageFormat format = image.RawFormat;
                    if (format == null || format.Guid == ImageFormat.MemoryBmp.Guid)
                        format = ImageFormat.Png;
                    image.Save(stream, format);
                    return stream.ToArray();
                }
            }

            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content));
        }

        private static T FromBytes<T>(byte[] content)
        {
            Type type = typeof(T);
            if (type == typeof(byte[]))
                return (T)(object)content;
            if (type == typeof(string))
                return (T)(object)Encoding.UTF8.GetString(content);
            if (typeof(Image).IsAssignableFrom(type))
            {
                // The Bitmap is copied so it does not depend on the stream staying open.
                using (var stream = new MemoryStream(content))
                using (var image = Image.FromStream(stream))
                {
                    return (T)(object)new Bitmap(image);
                }
            }

            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(content));
        }
    }
}
