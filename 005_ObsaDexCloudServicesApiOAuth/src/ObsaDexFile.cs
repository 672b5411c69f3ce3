namespace ObsaDex.CloudServices.Api
{
    /// <summary>A file held in the cloud's storage, ready to be put into a destination.</summary>
    public class ObsaDexFile
    {
        public string FileId { get; set; }
    }
}
