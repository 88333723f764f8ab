/*
 * Stores an application object from session data, then passes it to FieldManager to load or save a
 * node's fields. SetSessionData must succeed before GetNodeFields or SaveNodeFields is called.
 */
using System;
using BelriLio;
using PrivoZo;
using BelriLio.DataContracts;

namespace BelreRia
{
    public class PrivoZoClient : FieldMethods
    {
        protected XTCore.XTApplication _app;

        public NodeFields GetNodeFields(int nodeID)
        {
            return FieldManager.GetNodeFields(_app, nodeID);
        }

        public void SaveNodeFields(int nodeID, NodeFields data)
        {
            FieldManager.SaveNodeFields(_app, nodeID, data);
        }

        public void SetSessionData(object sessionData)
        {
            _app = sessionData as XTCore.XTApplication;
            // A null argument and an object of another type both leave _app null, so both are
            // rejected here.
            if(_app == null)
            {
                throw new ArgumentException("SessionData object not correct.");
            }
        }
    }
}
