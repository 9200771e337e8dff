/*
 * Carries a group of values tied to one scale as plain get/set properties over private fields,
 * with no checks or conversion. Until a caller sets them, the strings are null, the Guid is
 * Guid.Empty and the execution type is its enum's zero value. Only the parameterless constructor
 * exists, so values are assigned after construction.
 */
using System;

namespace RalnoRa.Scales
{
    public class ScaleExternalSettings
    {
        private string _driverId;
        private Guid _scaleGuid;
        private string _functionId;
        private string _extraData;
        /// <summary>
        /// As an enum field this starts at the enum's zero value when never set.
        /// </summary>
        private ExecutionType _executionType;
        private string _iniFileName;

        public string DriverId
        {
            get { return _driverId; }
            set { _driverId = value; }
        }

        public Guid ScaleGuid
        {
            get { return _scaleGuid; }
            set { _scaleGuid = value; }
        }

        public string FunctionId
        {
            get { return _functionId; }
            set { _functionId = value; }
        }

        public string ExtraData
        {
            get { return _extraData; }
            set { _extraData = value; }
        }

        public ExecutionType ExecutionType
        {
            get { return _executionType; }
            set { _executionType = value; }
        }

        public string IniFileName
        {
            get { return _iniFileName; }
            set { _iniFileName = value; }
        }

        public ScaleExternalSettings()
        {
        }
    }
}
