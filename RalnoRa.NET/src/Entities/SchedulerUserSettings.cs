/*
 * Stores one user's scheduler layout: the view type, the resource type, an entity type number, the
 * grouping, and an appointment-preferences object. The constructor sets grouping to Resource and
 * fills the preferences with fixed integer slots. Clone returns a shallow memberwise copy.
 */
using RalnoRa.Entities;

namespace RalnoRa.Entities
{
    public class SchedulerUserSettings
    {
        /// <summary>
        /// _viewType and _resourceType are not set in the constructor, so they start at their
        /// enums' zero value. _entityType starts at 0.
        /// </summary>
        private SchedulerViewType _viewType;

        private RalnoRa.Utils.ResourcesTypes _resourceType;

        
        private int _entityType;

        private SchedulerGroupType _groupType;

        private RalnoRa.Entities.AppointmentPreferencesBE _appointmentPreferences;
        
        public SchedulerUserSettings()
        {
            this._groupType = SchedulerGroupType.Resource;
            // Each appointment member gets a distinct integer. Subject through Description take 0
            // to 9, while Start, End and AllDay take -1, -2 and -3.
            this._appointmentPreferences = 
            new RalnoRa.Entities.AppointmentPreferencesBE
            {
                Subject = 0, Location = 1, Duration = 2, Start = -1, End = -2, AllDay = -3, EntityKeyId = 3,
                Resources = 4, Label = 5, Status = 6, Reminder = 7, Recurrence = 8, Description = 9
            };
        }

        
        public SchedulerGroupType GroupType
        {
            get
            {
                return this._groupType;
            }
            set
            {
                this._groupType = value;
            }
        }

        
        public SchedulerViewType ViewType
        {
            get
            {
                return this._viewType;
            }
            set
            {
                this._viewType = value;
            }
        }

        
        public RalnoRa.Utils.ResourcesTypes ResourceType
        {
            get
            {
                return this._resourceType;
            }
            set
            {
                this._resourceType = value;
            }
        }

        
        public int EntityType
        {
            get
            {
                return this._entityType;
            }
            set
            {
                this._entityType = value;
            }
        }


        public RalnoRa.Entities.AppointmentPreferencesBE AppointmentPreferences
        {
            get
            {
                return this._appointmentPreferences;
            }
            set
            {
                this._appointmentPreferences = value;
            }
        }

        /// <summary>
        /// MemberwiseClone copies the five fields one by one. Assigning a new
        /// AppointmentPreferences or GroupType on the clone afterwards leaves the source untouched.
        /// </summary>
        public SchedulerUserSettings Clone()
        {
            return (SchedulerUserSettings)this.MemberwiseClone();
        }
    }
}
