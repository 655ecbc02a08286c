/*
 * Tests that drive the main form and its connection settings panel end to end. Each test first
 * rewrites the test assembly's appSettings through SetSettings, then builds and shows a form. It
 * reaches controls by name, clicks buttons and toolbar items, and asserts on button colours, the
 * log text box, the saved config and the files moved between each action folder and its Completed,
 * Failed and Uploaded subfolders. WaitFor pumps the message loop while a test waits for background
 * uploads to show up in the log or on disk. The server-facing checks need a server reachable for
 * subdomain "demo" that knows this key and the two actions Orders and Stock.
 */
using System.Configuration;
using Data_Transfer_Client_2023.models;
using Xunit;

// Every test reads and writes the one test assembly config, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Data_Transfer_Client_2023.Tests
{
    /// <summary>
    /// The jobs through mainDTAForm and connectionMenu, against the Data Portal stand-in that
    /// stubs/up.sh starts on demo.dataportal.example.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// The key the server accepts; ActionsComeFromTheServerAndAKeyProblemThrows swaps in a
        /// wrong key and an empty one to get the two error messages.
        /// </summary>
        const string Key = "demo-secret-key";
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own pair
        /// of empty folders for the Orders and Stock actions.
        /// </summary>
        readonly string orders = NewFolder();
        readonly string stock = NewFolder();

        static string NewFolder()
        {
            // A fresh GUID under the temp directory keeps each folder apart from other tests and
            // earlier runs.
            string folder = Path.Combine(Path.GetTempPath(), "dta-tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The folder arguments default to "", so a test that passes only subdomain and key also
        /// clears any folders a previous test saved.
        /// </summary>
        static void SetSettings(string subdomain, string apiKey, string ordersFolder = "", string stockFolder = "")
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;
            foreach (var (key, value) in new[] { ("Subdomain", subdomain), ("APIKey", apiKey), ("Orders", ordersFolder), ("Stock", stockFolder) })
            {
                // Removing before adding leaves each of the four keys holding only the value given
                // here.
                settings.Remove(key);
                settings.Add(key, value);
            }
            configuration.Save(ConfigurationSaveMode.Modified);
            // Save writes the test host's own config file, and RefreshSection drops the cached
            // section so code in this process reading ConfigurationManager.AppSettings sees the
            // new values.
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// The Controls string indexer gives null for a name it doesn't find, so a renamed control
        /// surfaces here as a NullReferenceException rather than a failed assertion.
        /// </summary>
        static string Log(mainDTAForm form) => form.Controls["txtMainOutput"].Text;

        static ToolStripItem ToolbarItem(mainDTAForm form, string name) =>
            ((ToolStrip)form.Controls["toolStripMenu"]).Items[name];

        static connectionMenu OpenSettings(mainDTAForm form)
        {
            // The settings item is expected to add the connectionMenu panel straight into the
            // form's controls; Single fails if there is none or more than one.
            ToolbarItem(form, "toolStripSetting").PerformClick();
            return form.Controls.OfType<connectionMenu>().Single();
        }

        /// <summary>Pumps the form's messages, so watcher threads can log, until done or a minute passes.</summary>
        static bool WaitFor(Func<bool> done)
        {
            // The last call to done() after the loop makes the result match the final state, so a
            // condition met right at the deadline still counts.
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                // The short sleep keeps the loop from spinning at full speed between message
                // pumps.
                Thread.Sleep(50);
            }
            return done();
        }

        static mainDTAForm StartForm()
        {
            // Show, unlike ShowDialog, returns at once, so the test thread keeps driving the form;
            // each caller disposes it with using.
            var form = new mainDTAForm();
            form.Show();
            return form;
        }

        [Fact]
        public void StartWithoutSubdomainOrKeyOpensSettingsAndLogsWhatIsMissing()
        {
            // With both values empty the form should open the settings panel at start, hide the
            // log box and still write the missing-settings message into it.
            SetSettings("", "");
            using (var form = StartForm())
            {
                Assert.Single(form.Controls.OfType<connectionMenu>());
                Assert.False(form.Controls["txtMainOutput"].Visible);
                Assert.Contains("Please make sure the subdomain, and API Key are properly set up!", Log(form));
            }
        }

        [Fact]
        public void ConnectionSettingsShowsOneFolderRowPerActionFilledFromConfig()
        {
            // Rows are expected to be named after the action titles and filled from the config,
            // each with its own "..." browse button, so two actions give two buttons.
            SetSettings("demo", Key, orders, stock);
            using (var form = StartForm())
            {
                connectionMenu panel = OpenSettings(form);
                Assert.Equal("demo", panel.Controls["txtSubdomain"].Text);
                Assert.Equal(Key, panel.Controls["txtApiKey"].Text);
                Assert.Equal(orders, panel.Controls["Orders"].Text);
                Assert.Equal(stock, panel.Controls["Stock"].Text);
                Assert.Equal(2, panel.Controls.OfType<Button>().Count(button => button.Text == "..."));
            }
        }

        [Fact]
        public void SaveWritesSettingsAndCreatesTheFoldersOfEachAction()
        {
            // The first Save has only subdomain and key set, and the title bar should then end
            // with the subdomain.
            SetSettings("", "");
            using (var form = StartForm())
            {
                connectionMenu panel = form.Controls.OfType<connectionMenu>().Single();
                panel.Controls["txtSubdomain"].Text = "demo";
                panel.Controls["txtApiKey"].Text = Key;
                panel.btnSave.PerformClick();
                Assert.Equal(Color.LightGreen, panel.btnSave.BackColor);
                Assert.EndsWith("demo", form.Text);
                panel.btnClose.PerformClick();

                panel = OpenSettings(form);
                panel.Controls["Orders"].Text = orders;
                panel.Controls["Stock"].Text = stock;
                panel.btnSave.PerformClick();

                // Reopening the file from disk rather than reading
                // ConfigurationManager.AppSettings checks what Save actually wrote.
                KeyValueConfigurationCollection saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
                Assert.Equal("demo", saved["Subdomain"].Value);
                Assert.Equal(Key, saved["APIKey"].Value);
                Assert.Equal(orders, saved["Orders"].Value);
                Assert.Equal(stock, saved["Stock"].Value);
                foreach (string sub in new[] { "Completed", "Failed", "Uploaded" })
                {
                    Assert.True(Directory.Exists(Path.Combine(orders, sub)), sub);
                    Assert.True(Directory.Exists(Path.Combine(stock, sub)), sub);
                }

                // A row left empty makes no folders at the root.
                bool rootHadCompleted = Directory.Exists("/Completed");
                panel.Controls["Stock"].Text = "";
                panel.btnSave.PerformClick();
                Assert.Equal(rootHadCompleted, Directory.Exists("/Completed"));

                // A folder that can't be made turns Save red and leaves it enabled.
                string notAFolder = Path.Combine(orders, "notes.txt");
                // A file standing at the path makes creating a directory there fail, and Save is
                // expected to catch that rather than throw.
                File.WriteAllText(notAFolder, "");
                panel.Controls["Stock"].Text = notAFolder;
                Assert.Null(Record.Exception(() => panel.btnSave.PerformClick()));
                Assert.True(panel.btnSave.Enabled);
                Assert.Equal(Color.Red, panel.btnSave.BackColor);
            }
        }

        [Fact]
        public void TestTurnsGreenOnTheSiteAndRedWhenItCannotConnect()
        {
            // The first form reaches the "demo" site and turns Test green; the second uses a
            // subdomain that doesn't resolve and should turn it red.
            SetSettings("demo", Key);
            using (var form = StartForm())
            {
                connectionMenu panel = OpenSettings(form);
                panel.btnTest.PerformClick();
                Assert.Equal(Color.LightGreen, panel.btnTest.BackColor);
                Assert.Contains("Successfully connected to the site", Log(form));
            }

            SetSettings("nosuch", Key);
            using (var form = StartForm())
            {
                connectionMenu panel = OpenSettings(form);
                // Clearing the log first means the "Could not connect" text must come from this
                // click and not from start-up.
                ToolbarItem(form, "toolStripClear").PerformClick();
                panel.btnTest.PerformClick();
                Assert.Equal(Color.Red, panel.btnTest.BackColor);
                Assert.Contains("Could not connect", Log(form));
            }
        }

        [Fact]
        public void AfterSaveAndCloseNewFilesAreUploadedAndFiledByTheirStatus()
        {
            // Only after Save and Close is the form expected to watch the action folders and show
            // the log again.
            SetSettings("demo", Key);
            using (var form = StartForm())
            {
                connectionMenu panel = OpenSettings(form);
                panel.Controls["Orders"].Text = orders;
                panel.Controls["Stock"].Text = stock;
                panel.btnSave.PerformClick();
                panel.btnClose.PerformClick();
                Assert.Empty(form.Controls.OfType<connectionMenu>());
                Assert.True(form.Controls["txtMainOutput"].Visible);
                // Opening the panel again and closing it watches each folder once, not twice.
                OpenSettings(form).btnClose.PerformClick();

                // A file of the same name already in Uploaded stays there.
                File.WriteAllText(Path.Combine(orders, "Uploaded", "lines.csv"), "old");
                // Files are written outside and then moved in, so each appears in the watched
                // folder already complete; both paths sit under the temp directory.
                string outside = NewFolder();
                File.WriteAllText(Path.Combine(outside, "lines.csv"), "id,qty\n1,2\n");
                File.WriteAllText(Path.Combine(outside, "empty.csv"), "");
                File.Move(Path.Combine(outside, "lines.csv"), Path.Combine(orders, "lines.csv"));
                File.Move(Path.Combine(outside, "empty.csv"), Path.Combine(orders, "empty.csv"));

                // A file still being written when it appears is sent once its writer closes it.
                using (var growing = new StreamWriter(new FileStream(Path.Combine(orders, "growing.csv"), FileMode.CreateNew, FileAccess.Write, FileShare.None)) { AutoFlush = true })
                {
                    // The writer holds the file with FileShare.None, so the client can't read it
                    // until the using block closes it.
                    growing.Write("id,qty\n");
                    Assert.True(WaitFor(() => Log(form).Contains("growing.csv To our servers")), Log(form));
                    // The pause keeps the file locked after the upload has started, so sending has
                    // to wait for the writer to let go.
                    Thread.Sleep(1000);
                    growing.Write("3,4\n");
                }

                // lines.csv should land in Completed and empty.csv in Failed, because the server
                // reports an empty payload as failed with "File is empty".
                Assert.True(WaitFor(() => File.Exists(Path.Combine(orders, "Completed", "lines.csv"))
                    && File.Exists(Path.Combine(orders, "Failed", "empty.csv"))
                    && File.Exists(Path.Combine(orders, "Completed", "growing.csv"))), Log(form));
                Assert.True(WaitFor(() => Log(form).Contains("Completed!") && Log(form).Contains("File is empty")), Log(form));
                // The moved file keeps its original bytes, and the older file of the same name in
                // Uploaded is left as it was.
                Assert.Equal("id,qty\n1,2\n", File.ReadAllText(Path.Combine(orders, "Completed", "lines.csv")));
                Assert.Equal("old", File.ReadAllText(Path.Combine(orders, "Uploaded", "lines.csv")));
                Assert.DoesNotContain("already been / being processed", Log(form));
            }
        }

        [Fact]
        public void UploadTheServerRejectsIsFiledUnderFailedAndUnknownRequestReadsAsFailed()
        {
            SetSettings("demo", Key);
            using (var form = StartForm())
            {
                // Failed is made by hand because this test never saves settings, and
                // sendFileToMake is called directly with an action name the server doesn't know.
                Directory.CreateDirectory(Path.Combine(orders, "Failed"));
                string file = Path.Combine(orders, "rejected.csv");
                File.WriteAllText(file, "id\n1\n");

                Assert.True(form.sendFileToMake("rejected.csv", file, "no-such-action"));
                Assert.True(File.Exists(Path.Combine(orders, "Failed", "rejected.csv")));
                Assert.Contains("Failed to upload", Log(form));

                // A random request id has no record on the server, and checkFileStatus should turn
                // that reply into status "failed" with the server's text as detail.
                FileStatus status = form.checkFileStatus(Guid.NewGuid().ToString());
                Assert.Equal("failed", status.status);
                Assert.Equal("No matching record", status.statusDetail);
            }
        }

        [Fact]
        public void ActionsComeFromTheServerAndAKeyProblemThrows()
        {
            SetSettings("demo", Key);
            // Each call reads the subdomain and key from the config as it stands, which is why the
            // same call gives a list here and throws after the key changes.
            List<ActionTypes> actions = ActionTypes.GetSupportedActionTypes();
            Assert.Equal(new[] { "Orders", "Stock" }, actions.Select(action => action.title));
            Assert.Equal(new[] { "csv", "txt" }, actions[1].supportedTypes);

            SetSettings("demo", "wrong-key");
            Assert.Contains("Unauthorised", Assert.ThrowsAny<Exception>(() => ActionTypes.GetSupportedActionTypes()).Message);

            SetSettings("demo", "");
            Assert.Contains("Api Key is not Set!", Assert.ThrowsAny<Exception>(() => ActionTypes.GetSupportedActionTypes()).Message);
        }

        [Fact]
        public void ClearEmptiesTheLog()
        {
            // Empty settings make sure the start-up message is logged, so the log isn't empty
            // before Clear is pressed.
            SetSettings("", "");
            using (var form = StartForm())
            {
                Assert.NotEqual("", Log(form));
                ToolbarItem(form, "toolStripClear").PerformClick();
                Assert.Equal("", Log(form));
            }
        }
    }
}
