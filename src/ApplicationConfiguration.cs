namespace Data_Transfer_Client_2023
{
    /// <summary>
    /// On .NET 6 and later a source generator writes this class; on net48 nothing does, so it is
    /// written here with what Main needs of it.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
