/*
 * Broadcasts scheduler entity changes to other sync clients. Each of the create, update and delete
 * entry points wraps the entity in a SyncMessage tagged with its runtime type and operation. It
 * then converts the message to a deliverable message and sends it through the default data sync
 * client. Send failures are caught and written to the console rather than raised to the caller.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Business;
using RalnoRa.Utils;


namespace RalnoRa.DataSync
{
    public static class SchedulerMessenger
    {
        private static ISyncClient _client;
        #region "Messenger helper"
        /// <summary>
        /// All three operations funnel through here to the default data sync client.
        /// </summary>
        private static void SendMessage(DeliverableMessage message)
        {
            Utils.DataSync.DefaultClient.SendMessage(message, false);
        }

        #endregion

        public static void OnCreate(object entity)
        {

            SyncMessage createMessage = new SyncMessage();

            createMessage.Object = entity;
            // A null entity throws here, outside the try block, so that exception reaches the
            // caller.
            createMessage.ObjectType = entity.GetType();
            createMessage.Operation = SyncMessage.OperationType.Create;
            Console.WriteLine("SchedulerMessenger Ini: OnCreate");
            try
            {
                // MakeDeliverable runs inside the try, so its failures are logged too.
                SendMessage(createMessage.MakeDeliverable());
            }
            catch (Exception ex)
            {
                Console.WriteLine("SchedulerMessenger OnCreate: " + ex.Message);
            }
        }

        public static void OnUpdate(object entity)
        {
            SyncMessage updateMessage = new SyncMessage();

            updateMessage.Object = entity;
            updateMessage.ObjectType = entity.GetType();
            // Apart from the operation and the log text, this matches OnCreate step for step.
            updateMessage.Operation = SyncMessage.OperationType.Update;
            Console.WriteLine("SchedulerMessenger Ini: OnUpdate");

            try
            {

                SendMessage(updateMessage.MakeDeliverable());
            }
            catch (Exception ex)
            {
                Console.WriteLine("SchedulerMessenger OnUpdate: " + ex.Message);
            }
        }

        public static void OnDelete(object entity)
        {
            SyncMessage deleteMessage = new SyncMessage();

            deleteMessage.Object = entity;
            deleteMessage.ObjectType = entity.GetType();
            deleteMessage.Operation = SyncMessage.OperationType.Delete;
            Console.WriteLine("SchedulerMessenger Ini: OnDelete");


            try
            {
                SendMessage(deleteMessage.MakeDeliverable());

            }
            catch (Exception ex)
            {
                Console.WriteLine("SchedulerMessenger OnDelete: " + ex.Message.ToString());
            }
        }


    }
}
