namespace NetGuardClient.RequestResult {
    /// <summary>
    /// TestConnection appends ServerAddress to the info text.
    /// </summary>
    public class TestConnectionResult : ApiResult {
        public string ServerAddress { get; set; }
    }
}
