/*
 * Retries stored Qero requests on a timer. Start creates a timer that first fires after two
 * minutes and then at a configured interval, passing a cancellation token to
 * ExecuteQeroContingency. Each tick locks a batch of pending records for this terminal, reads the
 * locked records back, and sends each one to a sender chosen by its movement type. Each sender
 * replays the stored JSON request and deletes the record once the call reports success. Stop
 * disables the timer and cancels the token, so a running batch ends before its next record.
 */
using Newtonsoft.Json;
using System;
using System.Threading;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class QeroContingencyService
    {
        /// <summary>
        /// Its token is the timer's callback state; Stop cancels it and sets the field to null.
        /// </summary>
        CancellationTokenSource _TokenSource;
        /// <summary>
        /// Set while a tick runs, so a tick that starts during another returns without doing any
        /// work.
        /// </summary>
        bool _IsWorking;
        Timer _Timer;

        #region Destructor

        ~QeroContingencyService()
        {
            Stop();
        }

        #endregion

        #region Methods

        public void Start()
        {
            // Only the first call creates a timer; later calls keep it until Stop sets it back to
            // null.
            if (_Timer == null)
            {
                _TokenSource = new CancellationTokenSource();
                // The interval is read as minutes: with a value of 5, ticks come at 2, 7, 12
                // minutes and so on.
                _Timer = new Timer(new TimerCallback(ExecuteQeroContingency), _TokenSource.Token, TimeSpan.FromSeconds(120), TimeSpan.FromMinutes(IniFile.QeroContingencyInterval));
            }
        }

        public void Stop()
        {
            // After one Stop the source is null, so a second call does nothing.
            if (_TokenSource != null && !_TokenSource.IsCancellationRequested)
            {
                // Timer.Change(-1, -1) turns off further callbacks before the token is cancelled
                // and the objects are disposed.
                _Timer.Change(-1, -1);
                _TokenSource.Cancel();
                _TokenSource.Dispose();
                _TokenSource = null;
                _Timer.Dispose();
                _Timer = null;
            }
        }

        public void ExecuteQeroContingency(object state)
        {
            CancellationToken token = (CancellationToken)state;

            if (token.IsCancellationRequested) return;

            if (!_IsWorking)
            {
                _IsWorking = true;
                try
                {
                    // Each tick builds its provider on a clone of the current database rather than
                    // on the shared instance.
                    QeroContingencyProvider contingencyProvider = new QeroContingencyProvider(Db.CurrentDatabase.Clone());

                    // Records are read back only when the lock call returns true for this terminal
                    // and the configured batch value.
                    if (contingencyProvider.LockContingencies(IniFile.Terminal, IniFile.QeroContingencyBatch))
                    {
                        var contingencies = contingencyProvider.GetLockedContingencies(IniFile.Terminal);
                        SendQeroContingencies(token, contingencyProvider, contingencies);
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.Write("Qero contingency service has stoped due to cancellation request.");
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    // Cleared in finally, so a tick that throws does not block the ticks after it.
                    _IsWorking = false;
                }
            }
        }

        void SendQeroContingencies(CancellationToken token, QeroContingencyProvider contingencyProvider, System.Collections.Generic.List<QeroContingency> contingencies)
        {
            QeroCommunication manager = new QeroCommunication();

            foreach (var item in contingencies)
            {
                // Cancellation is checked only between records, so a send already under way always
                // finishes.
                token.ThrowIfCancellationRequested();

                // A record with an empty request body is skipped but not deleted.
                if (string.IsNullOrWhiteSpace(item.ContentRequest)) continue;

                switch (item.MovementType)
                {
                    case QeroMovementType.Buy:
                    case QeroMovementType.Hold:
                        SendBuyContingency(item, manager, contingencyProvider);
                        break;
                    case QeroMovementType.Return:
                        SendReturnContingency(item, manager, contingencyProvider);
                        break;
                    case QeroMovementType.Manual:
                        SendManualContingency(item, manager, contingencyProvider);
                        break;
                    // A record of an unknown type is logged and left in storage.
                    default:
                        Log.Write($"Invalid qero contingency - DocumentGuid: {item.DocumentGuid}");
                        break;
                }
            }
        }

        void SendBuyContingency(QeroContingency contingency, QeroCommunication manager, QeroContingencyProvider contingencyProvider)
        {
            try
            {
                var movement = JsonConvert.DeserializeObject<QeroMovement>(contingency.ContentRequest);
                movement.OriginGuid = contingency.DocumentGuid;
                movement.IdentityName = GlobalVars.GlobalQeroSettings.StoreName;

                // Hold and insert must both return non-null before the record is deleted; if the
                // hold succeeds and the insert fails, the next tick replays both calls.
                if (manager.HoldMovement(contingency.PhoneNumber, movement) != null)
                {
                    if (manager.InsertMovement(contingency.PhoneNumber, movement, true) != null)
                    {
                        contingencyProvider.Delete(contingency.DocumentGuid);
                    }
                }
            }
            catch (QeroCommunicationException ex)
            {
                // A 400 with this detail is treated as the movement already being recorded, so the
                // record is deleted instead of retried.
                if (ex.ProtocolError?.detail == "secondary_id already exists!" && ex.ProtocolError?.status == 400)
                {
                    contingencyProvider.Delete(contingency.DocumentGuid);
                }
                else
                {
                    Log.Write(ex);
                }
            }
            catch (Exception ex)
            {
                // Other errors are only logged, which keeps the record and lets the loop go on to
                // the next one.
                Log.Write(ex);
            }
        }

        void SendReturnContingency(QeroContingency contingency, QeroCommunication manager, QeroContingencyProvider contingencyProvider)
        {
            try
            {
                var movement = JsonConvert.DeserializeObject<QeroMovement>(contingency.ContentRequest);
                movement.OriginGuid = contingency.DocumentGuid;
                movement.IdentityName = GlobalVars.GlobalQeroSettings.StoreName;

                // A non-null result from the return call deletes the record; otherwise it stays
                // for the next tick.
                if (manager.ReturnMovement(contingency.PhoneNumber, movement, true) != null)
                {
                    contingencyProvider.Delete(contingency.DocumentGuid);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        void SendManualContingency(QeroContingency contingency, QeroCommunication manager, QeroContingencyProvider contingencyProvider)
        {
            try
            {
                var points = JsonConvert.DeserializeObject<QeroManualPoints>(contingency.ContentRequest);

                // This call returns a bool: true deletes the record, false keeps it.
                if (manager.SetPointsManually(contingency.PhoneNumber, points, true))
                {
                    contingencyProvider.Delete(contingency.DocumentGuid);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        #endregion
    }
}
