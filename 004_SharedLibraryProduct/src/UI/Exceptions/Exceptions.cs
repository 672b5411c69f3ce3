namespace SharedLibrary.Product.UI.Exceptions
{
    using System;

    /// <summary>A published file could not be downloaded.</summary>
    public class DownloadFailedException : Exception
    {
        public DownloadFailedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>An upload was asked for without a target file name.</summary>
    public class FileNameNullException : Exception
    {
        public FileNameNullException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A target file name holds characters the library does not allow.</summary>
    public class IllegalCharactersFoundException : Exception
    {
        public IllegalCharactersFoundException(string message)
            : base(message)
        {
        }
    }
}
