namespace SharedLibrary.Product.Services.Exceptions
{
    using System;

    /// <summary>The cloud could not be reached or refused a request; Message is shown to the user.</summary>
    public class ServicesProviderException : Exception
    {
        public ServicesProviderException(string message)
            : base(message)
        {
        }

        public ServicesProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
