/*
 * WebClient whose every request pre-authenticates, times out after 8000 ms and is traced with its
 * address before being returned.
 */
using System;
using System.Net;

namespace TeldaVia.OpcServer
{
  internal sealed class MyWebClient : WebClient
  {
    protected override WebRequest GetWebRequest(Uri address)
    {
      WebRequest request = base.GetWebRequest(address);
      request.PreAuthenticate = true;
      request.Timeout = 8000;
      MyTrace.WriteLine("Anfrage: " + address.ToString());
      return request;
    }
  }
}
