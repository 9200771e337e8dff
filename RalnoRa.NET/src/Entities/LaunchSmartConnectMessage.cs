/*
 * Carries a message with no parameters: its wire text is only the LAUNCHSMARTCONNECT identifier,
 * so ParseMessage ignores its input and returns a new instance. DoWork starts a
 * SmartConnectManager listening for devices.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Text;
using RalnoRa.Business;

namespace RalnoRa.Entities
{
    public class LaunchSmartConnectMessage : INetworkMessage
    {
        private String _messageString;

        public String ToMessageString()
        {
            return _messageString;
        }

        public DeliverableMessage MakeDeliverable()
        {
            var deliver = new DeliverableMessage();
            var builder = new StringBuilder();

            builder.Append(Grammar.LAUNCH_S_C_IDENTIFIER);


            this._messageString = builder.ToString();
            deliver.AddMessage(typeof(LaunchSmartConnectMessage), this);

            return deliver;
        }

        public INetworkMessage ParseMessage(String messageToParse)
        {
            // Every input gives an identical empty message because there are no fields to read.
            return new LaunchSmartConnectMessage();
        }

        public void DoWork(object sender)
        {
            // When a debugger is attached, nothing is started.
            if (!Debugger.IsAttached)
            {
                SmartConnectManager smartConnectManager = new SmartConnectManager();
                smartConnectManager.ListenForDevicesWithCredentials();
            }
        }

        public static class Grammar
        {
            public const String LAUNCH_S_C_IDENTIFIER = "LAUNCHSMARTCONNECT";
        }
    }
}
