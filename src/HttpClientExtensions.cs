namespace Data_Transfer_Client_2023
{
    /// <summary>
    /// The blocking Send and ReadAsStream that .NET 5 and later have and net48 lacks.
    /// </summary>
    internal static class HttpClientExtensions
    {
        public static HttpResponseMessage Send(this HttpClient httpClient, HttpRequestMessage request)
        {
            return httpClient.SendAsync(request).GetAwaiter().GetResult();
        }

        public static Stream ReadAsStream(this HttpContent content)
        {
            return content.ReadAsStreamAsync().GetAwaiter().GetResult();
        }
    }
}
