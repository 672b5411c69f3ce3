// Stand-in for the DropNet client library's exceptions (DropNet.Exceptions; not served).
using System;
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
    /// A refused request; Response carries the error message.
    /// </summary>
    public class DropboxRestException : DropboxException
    {
        public DropboxRestException(string message) : base(message)
        {
            Response = new RestResponse { ErrorMessage = message };
        }

        public IRestResponse Response { get; private set; }
    }
}
