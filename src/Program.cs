namespace Data_Transfer_Client_2023
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            // The form constructor loads config, tests the connection and starts watchers before
            // the window first shows.
            Application.Run(new mainDTAForm());
        }    
    }
}
