/*
 * Base for opening movements that are either newly created or loaded from an existing opening.
 * While the opening is new, Id, CreationDate and ApplicationSessionDate accept assignments.
 * IsAnExistingOpening writes all three fields directly and locks them for good, and after that
 * their setters throw ArgumentException. The movement type is always Opening.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public abstract class CashierAccountOpeningOperation : CashierAccountOperation
    {
        private int _id;
        private DateTime _creationDate;
        private DateTime _applicationSessionDate;
        /// <summary>
        /// Starts true; only IsAnExistingOpening clears it, and nothing sets it back.
        /// </summary>
        private bool _isNewOpening = true;

        protected CashierAccountOpeningOperation(CashierAccountOperationRecord cashierOperationRecord,
            BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord,
            defaultAccountGetter)
        {
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (!IsNewOpening())
                {
                    throw new ArgumentException("This operation is an already existing opening, you must use the 'IsAnExistingOpening' method to update 'Id'");
                }
                _id = value;
            }
        }

        public override CashierMovementType MovementType => CashierMovementType.Opening;

        public DateTime CreationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                if (!IsNewOpening())
                {
                    throw new ArgumentException("It's not possible to edit the CreationDate of an opening operation that already exists!");
                }

                // The round trip through a string with seconds precision drops fractions, so
                // 10:15:30.789 is stored as 10:15:30.
                _creationDate = Convert.ToDateTime(value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Keeps its own field instead of the base one so the lock can apply; the value is still
        /// truncated to its date.
        /// </summary>
        public override DateTime ApplicationSessionDate
        {
            get
            {
                return _applicationSessionDate;
            }
            set
            {
                if (!IsNewOpening())
                {
                    throw new ArgumentException("It's not possible to edit the ApplicationSessionDate of an opening operation that already exists!");
                }

                _applicationSessionDate = value.Date;
            }
        }

        /// <summary>
        /// Call this before any setter when loading a saved opening. The creation date is stored as
        /// passed, without the seconds truncation the setter applies.
        /// </summary>
        public void IsAnExistingOpening(
            int existingOpeningId,
            DateTime existingCreationDate,
            DateTime existingApplicationSessionDate)
        {
            _id = existingOpeningId;
            _creationDate = existingCreationDate;
            _applicationSessionDate = existingApplicationSessionDate.Date;
            _isNewOpening = false;
        }
        public bool IsNewOpening()
        {
            return _isNewOpening;
        }
    }
}
