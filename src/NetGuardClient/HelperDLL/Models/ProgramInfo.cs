namespace NetGuardHelper.Models
{
    /// <remarks>
    /// class containing application registry parameters
    /// </remarks>
    public class ProgramInfo
    {
        public ProgramInfo() { }

        /// <summary>
        /// ProductCode, ProductVersion and DatabaseGuid become path segments of every request;
        /// ProductName is never sent.
        /// </summary>
        public ProgramInfo(string productName, ushort productCode, string databaseGuid, int productVersion)
        {
            this.ProductName = productName;
            this.ProductCode = productCode;
            this.DatabaseGuid = databaseGuid;
            this.ProductVersion = productVersion;
        }

        //product name
        public string? ProductName { get; set; }
        //product code
        public ushort ProductCode { get; set; }
        //guid of database instance
        public string? DatabaseGuid { get; set; }
        //product version
        public int ProductVersion {  get; set; }
    }


}
