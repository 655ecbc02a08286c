/*
 * Holds one status reply for an upload, as polled by checkFileStatus.
 */
namespace Data_Transfer_Client_2023.models
{
    public class FileStatus
    {
        public string status { get; set; }
        public string statusDetail { get; set; }
        public int lapsedTime { get; set; }
    }

}
