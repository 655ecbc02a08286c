using System.Configuration;
using Xunit;

namespace Data_Transfer_Client_2023.Tests
{
    public class MainFormTests
    {
        static void SetSettings(params (string key, string value)[] values)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (var (key, value) in values)
            {
                configuration.AppSettings.Settings.Remove(key);
                configuration.AppSettings.Settings.Add(key, value);
            }
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        static string Log(mainDTAForm form) => form.Controls["txtMainOutput"].Text;

        [Fact]
        public void StartWithoutSubdomainOrKeyOpensSettingsAndLogsWhatIsMissing()
        {
            SetSettings(("Subdomain", ""), ("APIKey", ""));
            using (var form = new mainDTAForm())
            {
                form.Show();
                Assert.Single(form.Controls.OfType<connectionMenu>());
                Assert.False(form.Controls["txtMainOutput"].Visible);
                Assert.Contains("Please make sure the subdomain, and API Key are properly set up!", Log(form));
            }
        }
    }
}
