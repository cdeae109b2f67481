/*
 * Callback signatures for unauthorized requests (client plus response) and unpermissioned ones
 * (message).
 */
using System;
using System.Net.Http;

namespace Melletra.DotNetCore.Connections.Client
{
    public delegate void UnauthorizedRequestHandler(MitaLorClient client, HttpResponseMessage response);
    public delegate void UnpermissionedRequestHandler(String message);
}
