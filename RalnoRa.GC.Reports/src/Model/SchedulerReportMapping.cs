using System;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Attributes used when a Report wants to place it's data into a Scheduler (Chart Scheduler)
    /// StartTime and EndTime must be either a DateTime or a Time (time spans) Property Mapping
    /// </summary>
    public class SchedulerReportMapping : Attribute
    {
        private String _subject;
        private String _location;
        private String _startTime;
        private String _endTime;

        public SchedulerReportMapping(String subjectPropertyName, String startTimePropertyName, String endTimePropertyName, String locationPropertyName = null)
        {
            _subject = subjectPropertyName;

            _startTime = startTimePropertyName;
            _endTime = endTimePropertyName;


            // Without a location property the mapping holds an empty string, never null.
            if(locationPropertyName != null)
            {
                _location = locationPropertyName;
            }
            else
            {
                _location =  String.Empty;
            }
        }

        /// <summary>
        /// Scheduler Event Subject
        /// </summary>
        public String Subject { get { return _subject; } set { _subject = value; } }

        /// <summary>
        /// Scheduler Event Location
        /// </summary>
        public String Location { get { return _location; } set { _location = value; } }

        /// <summary>
        /// Property Name for Start of Event
        /// </summary>
        public String StartTime { get { return _startTime; } set { _startTime = value; } }

        /// <summary>
        /// Property Name for the End of the Event
        /// </summary>
        public String EndTime { get { return _endTime; } set { _endTime = value; } }

    }
}
