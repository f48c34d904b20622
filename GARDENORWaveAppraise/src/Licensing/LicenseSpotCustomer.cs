namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// A customer registered with LicenseSpot.
    /// </summary>
    public class LicenseSpotCustomer
    {
        public string CustomerID { get; set; }
    }
}
