/*
 * Keeps an ordered list of price table priorities for a session date and time, and works out which
 * price table headers are valid at that moment but not yet in the list. The constructors take the
 * list from either the global configuration or a terminal's settings. They default the time to the
 * configured session date combined with the current clock time. MoveUp, MoveDown and Remove change
 * the list in place; only replacing the whole list raises change events.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.ComponentModel;

namespace RalnoRa.Business
{
    public class PriceTablePrioritiesManager : INotifyPropertyChanged
    {
        private DateTime _currentSessionDateTime;
        private List<PriceTablePriorities> _priceTablePrioritiesList;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The session date's year, month and day are joined with the current hour, minute and
        /// second, so the availability check uses the session day at wall-clock time, with
        /// milliseconds dropped.
        /// </summary>
        public PriceTablePrioritiesManager()
            : this(GlobalVars.GlobalXConfigBE.OtherConfigurations.PriceTablePrioritiesList, new DateTime(GlobalVars.GlobalXConfigBE.SessionDate.Year, GlobalVars.GlobalXConfigBE.SessionDate.Month, GlobalVars.GlobalXConfigBE.SessionDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second))
        {
        }

        public PriceTablePrioritiesManager(DateTime sessionDateTime)
            : this(GlobalVars.GlobalXConfigBE.OtherConfigurations.PriceTablePrioritiesList, sessionDateTime)
        {
        }

        public PriceTablePrioritiesManager(TerminalBE terminalConfiguration)
            : this(terminalConfiguration.TerminalMisc.PriceTablePrioritiesList, new DateTime(GlobalVars.GlobalXConfigBE.SessionDate.Year, GlobalVars.GlobalXConfigBE.SessionDate.Month, GlobalVars.GlobalXConfigBE.SessionDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second))
        {
        }

        public PriceTablePrioritiesManager(TerminalBE terminalConfiguration, DateTime sessionDateTime)
            : this(terminalConfiguration.TerminalMisc.PriceTablePrioritiesList, sessionDateTime)
        {
        }

        /// <summary>
        /// The list is held by reference, so reordering and removals here show up in whatever
        /// object supplied it.
        /// </summary>
        public PriceTablePrioritiesManager(List<PriceTablePriorities> list, DateTime currentSessionDateTime)
        {
            _priceTablePrioritiesList = list;
            _currentSessionDateTime = currentSessionDateTime;
        }

        public DateTime SessionDateTime
        {
            get
            {
                return _currentSessionDateTime;
            }
            set
            {
                // Raises no change event; AvailablePrioritiesList picks up the new time only when
                // it is next read.
                _currentSessionDateTime = value;
            }
        }

        public List<PriceTablePriorities> InUsePrioritiesList
        {
            get
            {
                return _priceTablePrioritiesList;
            }
            set
            {
                _priceTablePrioritiesList = value;
                // Both names are raised because the available list is computed by leaving out
                // entries already in the in-use list.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("InUsePrioritiesList"));
                    PropertyChanged(this, new PropertyChangedEventArgs("AvailablePrioritiesList"));
                }
            }
        }

        public List<PriceTablePriorities> AvailablePrioritiesList
        {
            // Built fresh on each read. A header qualifies when StartDate <= session time <=
            // EndDate, with both bounds inclusive, so a table ending exactly at the session time
            // is still listed.
            get
            {
                List<PriceTablePriorities> priceTableL = new List<PriceTablePriorities>();

                for (int i = 0; i < GlobalVars.GlobalListPriceTablesHeaders.Count; i++)
                {
                    if (GlobalVars.GlobalListPriceTablesHeaders[i].StartDate.CompareTo(_currentSessionDateTime) <= 0 &&
                        GlobalVars.GlobalListPriceTablesHeaders[i].EndDate.CompareTo(_currentSessionDateTime) >= 0)
                    {
                        // The lambda reads i while Exists runs, so it sees the current loop value.
                        if (!_priceTablePrioritiesList.Exists(o => o.PriceLineId == GlobalVars.GlobalListPriceTablesHeaders[i].Id))
                        {
                            priceTableL.Add(new PriceTablePriorities()
                            {
                                PriceLineId = GlobalVars.GlobalListPriceTablesHeaders[i].Id,
                                StartDate = GlobalVars.GlobalListPriceTablesHeaders[i].StartDate,
                                EndDate = GlobalVars.GlobalListPriceTablesHeaders[i].EndDate,
                                DescriptionHolder = GlobalVars.GlobalListPriceTablesHeaders[i].Description
                            });
                        }
                    }
                }

                return priceTableL;
            }        
        }

        /// <summary>
        /// Does nothing for null, for an item not found (IndexOf gives -1) or for the first item.
        /// For example, with [A,B,C], MoveUp(C) removes index 2 and inserts at 1, giving [A,C,B].
        /// </summary>
        public void MoveUp(PriceTablePriorities model)
        {
            if (model != null)
            {
                int index = _priceTablePrioritiesList.IndexOf(model);
                if (index > 0)
                {
                    _priceTablePrioritiesList.RemoveAt(index);
                    _priceTablePrioritiesList.Insert(--index, model);
                }
            }
        }

        /// <summary>
        /// The last item stays put. For example, with [A,B,C], MoveDown(A) removes index 0 and
        /// inserts at 1, giving [B,A,C].
        /// </summary>
        public void MoveDown(PriceTablePriorities model)
        {
            if (model != null)
            {
                int index = _priceTablePrioritiesList.IndexOf(model);
                if (index >= 0 && index < _priceTablePrioritiesList.Count - 1)
                {
                    _priceTablePrioritiesList.RemoveAt(index);
                    _priceTablePrioritiesList.Insert(++index, model);
                }
            }
        }

        /// <summary>
        /// Removes only the first equal entry and raises no event, so the table reappears as
        /// available on the next read of AvailablePrioritiesList.
        /// </summary>
        public void Remove(PriceTablePriorities model)
        {
            if (model != null)
            {
                _priceTablePrioritiesList.Remove(model);
            }
        }
    }
}
