using System;
using System.Collections.Generic;

namespace RalnoRa.Interfaces {
    using RalnoRa.Entities;

    /// <summary>
    /// Responsible for calculating appointments dates depending on recurrences.
    /// </summary>
    public interface IRecurrentScheduleCalculator
    {
        /// <summary>
        /// Returns the list of appointments dates betwwen an inital and final date.
        /// </summary>
        /// <param name="appointmentInitialDate"></param>
        /// <param name="appointmentFinalDate"></param>
        /// <param name="appointmentRecurrenceInfo"></param>
        /// <param name="intervalInitialDate"></param>
        /// <param name="intervalfinalDate"></param>
        /// <returns></returns>
        List<RecurrentScheduleCalculatorData> GetAppointments(DateTime appointmentInitialDate, DateTime appointmentFinalDate, string appointmentRecurrenceInfo,
            DateTime intervalInitialDate, DateTime intervalfinalDate);
    }
}
