namespace SharedLibrary.Product.Services.Model
{
    /// <summary>A destination a product can share to; its logo is registered under Name.</summary>
    public interface ICloudPlace
    {
        string Name { get; }

        string LogoLocation { get; }
    }

    internal class CloudPlace : ICloudPlace
    {
        public string Name { get; set; }

        public string LogoLocation { get; set; }
    }
}
