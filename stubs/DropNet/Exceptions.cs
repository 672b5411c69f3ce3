// Stand-in for the DropNet client library's exceptions (DropNet.Exceptions; not served).
using System;
using System.Net;
using RestSharp;

namespace DropNet.Exceptions
{
    public class DropboxException : Exception
    {
        public DropboxException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A refused request; Response carries the status and the error message.
    /// </summary>
    public class DropboxRestException : DropboxException
    {
        public DropboxRestException(HttpStatusCode status, string message) : base(message)
        {
            Response = new RestResponse { StatusCode = status, ErrorMessage = message };
        }

        public IRestResponse Response { get; private set; }
    }
}
