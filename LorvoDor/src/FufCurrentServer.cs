/*
 * Lazily builds one shared field-data client chosen by the BackendConnector setting, seeds it with
 * the current backend's session data, and caches it until Logout clears it so the next Server
 * access rebuilds it.
 */
using System;
using System.Configuration;
using BelriLio;
using BelreRia;
using ZalreTro;


namespace LorvoDor
{
  public class FufCurrentServer
  {
    protected static FieldMethods _server = null;
    public static FieldMethods Server
    {
      get
      {
        if (_server == null)
        {
          string constr = WcfShared.WcfShared.Setting("BackendConnector");
          // A setting other than "Core" or "WCF" leaves _server null, so every later access
          // repeats this check.
          if (constr.Equals("Core")) 
            _server = new PrivoZoClient();
          if (constr.Equals("WCF")) 
            _server = new TALDATECUserFieldsWcfClient();
          if (_server != null) 
            _server.SetSessionData(CurrentBackend.CurrentServer.Instance().GetSessionData());
        }
        return _server;
      }
    }
    internal static void SetSessionData(object sessionData)
    {
      Server.SetSessionData(sessionData);
    }
    public static void Logout()
    {
      _server = null;
    }        
  }
}
