namespace SharedLibrary.Product.Services.Controllers
{
    using System;

    /// <summary>The library's job could not put the uploaded file into its destination.</summary>
    public class UploadFailedException : Exception
    {
        public UploadFailedException(string message)
            : base(message)
        {
        }
    }
}
