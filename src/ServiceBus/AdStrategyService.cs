using System;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
  public class AdStrategyService : RequestProvider
  {
    /// <summary>
    /// The result comes back only through resultHandler; a null reply passes through the cast as
    /// null.
    /// </summary>
    public void GetAdUnitsWin8(Action<JObject> resultHandler)
    {
      Connection.AddRequest(new RequestPayload
                              {
                                Name = "GetAdUnitsWin8",
                                Version = 1,
                                ObfuscateData = true,
                                ObfuscateResponse = true,
                                Data = new JObject(),
                                ResponseHandler = r => resultHandler((JObject)r)
                              }, false);
      // Flush comes after AddRequest so this payload is already queued when the connection is
      // flushed.
      Connection.Flush();
    }

    /// <summary>
    /// The initializer lists its fields in a different order from GetAdUnitsWin8, but that does not
    /// change the payload that is built.
    /// </summary>
    public void GetAdUnitsWP(Action<JObject> resultHandler)
    {
      Connection.AddRequest(new RequestPayload
                              {
                                Name = "GetAdUnitsWP",
                                Version = 1,
                                Data = new JObject(),
                                ObfuscateData = true,
                                ObfuscateResponse = true,
                                ResponseHandler = r => resultHandler((JObject)r)
                              }, false);
      Connection.Flush();
    }

    public void GetAdUnitsWPCommon(Action<JObject> resultHandler)
    {
      Connection.AddRequest(new RequestPayload
                              {
                                Name = "GetAdUnitsWPCommon",
                                Version = 1,
                                Data = new JObject(),
                                ObfuscateData = true,
                                ObfuscateResponse = true,
                                ResponseHandler = r => resultHandler((JObject)r)
                              }, false);
      Connection.Flush();
    }

    public void GetAdUnitsAndroid(Action<JObject> resultHandler)
    {
      Connection.AddRequest(new RequestPayload
                              {
                                Name = "GetAdUnitsAndroid",
                                Version = 1,
                                Data = new JObject(),
                                ObfuscateData = true,
                                ObfuscateResponse = true,
                                ResponseHandler = r => resultHandler((JObject)r)
                              }, false);
      Connection.Flush();
    }

    /// <summary>
    /// Adding another platform means copying one of these methods and giving it a new request name.
    /// </summary>
    public void GetAdUnitsIos(Action<JObject> resultHandler)
    {
      Connection.AddRequest(new RequestPayload
                              {
                                Name = "GetAdUnitsIos",
                                Version = 1,
                                Data = new JObject(),
                                ObfuscateData = true,
                                ObfuscateResponse = true,
                                ResponseHandler = r => resultHandler((JObject)r)
                              }, false);
      Connection.Flush();
    }
  }
}
