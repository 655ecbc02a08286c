/*
 * Runs a Windows Forms client that watches local folders and uploads each new matching file to the
 * site named by the Subdomain setting. It then polls until the server reports that file processed.
 * The constructor loads settings from the exe config, fetches the action list and calls RunDTA,
 * which tests the connection and creates one FileSystemWatcher per action and file extension.
 * Created events run sendFileToMake on the watcher's thread: it posts the file as base64 JSON,
 * moves it into Uploaded, polls checkFileStatus and then moves it into Completed or Failed beside
 * the source. Opening the settings panel disposes the watchers, and closing it runs RunDTA again.
 * Text from any thread reaches the output box through WriteTextSafe.
 */
using System.Configuration;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text;
using Data_Transfer_Client_2023.models;

namespace Data_Transfer_Client_2023
{
    public partial class mainDTAForm : Form
    {
        /// <summary>
        /// Full paths currently being uploaded or polled. Watcher events arrive on several threads,
        /// so every read or change goes through lock (filesToProcess). A path is removed only when
        /// sendFileToMake returns true.
        /// </summary>
        public List<string> filesToProcess = new List<string>();
        string subDomain;
        string inputFiles;
        string apiKey;
        string autoUpload;

        /// <summary>
        /// One client shared by the connection test, the uploads and the status polls.
        /// </summary>
        HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Actions returned by the server. Each action's title is the config key holding its
        /// watched folder, and its name is sent with every upload from that folder.
        /// </summary>
        List<ActionTypes> actionTypes = new List<ActionTypes>();
        /// <summary>
        /// Live watchers, disposed and cleared when the settings panel opens so that RunDTA's
        /// rebuild on Close does not leave two watchers on the same folder.
        /// </summary>
        List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        //Declare Events
        public event ValidConnectionEventHandler OnValidConnectionTest;
        public event InvalidConnectionEventHandler OnInvalidConnectionTest;

        /// <summary>
        /// Both events take no arguments. The form and any open settings panel subscribe, and
        /// testConnectionSyncronously raises one of them after each attempt.
        /// </summary>
        public delegate void ValidConnectionEventHandler();
        public delegate void InvalidConnectionEventHandler();
        public mainDTAForm()
        {
            // Controls must exist before InitializeConfig, which may open the settings panel and
            // set the title.
            InitializeComponent();
            InitializeConfig();
            try
            {
                // Fetched after the config keys exist, because GetSupportedActionTypes reads
                // Subdomain and APIKey itself. A failure, such as an empty key, is only written
                // out, and the list stays empty.
                actionTypes = ActionTypes.GetSupportedActionTypes();
            } 
            catch (Exception ex)
            {
                WriteTextSafe(ex.Message);
            }
            // Subscribed before RunDTA so that its connection test reports its result in the
            // output box.
            OnValidConnectionTest += MainDTAForm_OnValidConnectionTest;
            OnInvalidConnectionTest += MainDTAForm_OnInvalidConnectionTest;
            // Starts watching straight away. With missing settings it only writes a reminder and
            // returns.
            RunDTA(this, EventArgs.Empty);
        }
        private void MainDTAForm_OnValidConnectionTest() // listens to the valid event. 
        {
            WriteTextSafe($"Successfully connected to the site\n");
        }
        private void MainDTAForm_OnInvalidConnectionTest() // listens to the unsuccessful event
        {
            WriteTextSafe($"\nError! Could not connect to https://" + subDomain + ".dataportal.example\n");
        }
        /// <summary>
        /// Adds any missing Subdomain, APIKey or AutoUpload keys with defaults so later lookups
        /// find them, then loads the values into the fields.
        /// </summary>
        private void InitializeConfig()
        {
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection setting = configuration.AppSettings.Settings;
                bool isModified = false;

                // Only absent keys are added. An existing key with an empty value is left as it
                // is.
                if (setting["Subdomain"] == null)
                {
                    setting.Add("Subdomain", "");
                    isModified = true;
                }
                if (setting["APIKey"] == null)
                {
                    setting.Add("APIKey", "");
                    isModified = true;
                }
                if (setting["AutoUpload"] == null)
                {
                    setting.Add("AutoUpload", "true");
                    isModified = true;
                }
                // Saving only when a key was added leaves an existing config file untouched on
                // normal starts.
                if (isModified)
                {
                    //Save the changes
                    configuration.Save(ConfigurationSaveMode.Modified);

                    //Force a reload of the changed section. 
                    //This makes the new values available for reading.
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);
                }
                // Loads the fields from the file just saved. It is called directly, so sender and
                // args carry nothing.
                saveSettings(this, EventArgs.Empty);
                // With either value empty, the settings panel opens at once, before the form is
                // shown. The constructor's later RunDTA call then only writes its reminder.
                if (subDomain == "" || apiKey == "")
                {
                    toolStripSetting_Click(this, EventArgs.Empty);
                } 
                else
                {
                    if(subDomain != "" & apiKey != "")
                    {
                        foreach (ActionTypes action in actionTypes)
                        {
                            setting.Add(action.title, "");
                        }
                    }
                        
                }

            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// Opens the settings panel over the form. It stops watching, disables the toolbar so a
        /// second panel cannot be opened, hides the output and wires the panel's buttons to this
        /// form.
        /// </summary>
        private void toolStripSetting_Click(object sender, EventArgs e)
        {
            // Watching stops while the panel is open; Close starts it again through RunDTA.
            foreach (FileSystemWatcher watcher in watchers)
            {
                // Disposing stops each watcher's events. The list is then cleared so RunDTA can
                // rebuild it from nothing.
                watcher.Dispose();
            }
            watchers.Clear();
            toolStripMenu.Enabled = false;
            toolStripSetting.Enabled = false;
            toolStripSetting.Checked = false;
            // A new panel is created on every opening. It is added to this form's controls and
            // placed at (70, 45) over the hidden output box.
            connectionMenu connMenu = new connectionMenu();
            connMenu.Show();
            Controls.Add(connMenu);
            connMenu.BringToFront();
            connMenu.Location = new Point(70, 45);

            // Handlers are added each time the panel opens; the panel's own are removed when it
            // is disposed on Close.
            connMenu.btnSave.Click += saveSettings;
            // Close runs closeSettings before RunDTA because handlers fire in the order they were
            // added. The toolbar and output are therefore back before the restart writes its
            // messages.
            connMenu.btnClose.Click += closeSettings;
            connMenu.btnClose.Click += RunDTA;
            // A failed test is shown by the Invalid event; its rethrow is for RunDTA, not the click.
            connMenu.btnTest.Click += (s, args) =>
            {
                try
                {
                    testConnectionSyncronously(s, args);
                }
                catch (Exception)
                {
                }
            };
            //Subsribe the events
            OnValidConnectionTest += connMenu.OnValidConnection;
            OnInvalidConnectionTest += connMenu.OnInvalidConnection;
            // Removing the form's event subscriptions when the panel is disposed stops later tests
            // from calling into a removed panel.
            connMenu.Disposed += (s, args) =>
            {
                OnValidConnectionTest -= connMenu.OnValidConnection;
                OnInvalidConnectionTest -= connMenu.OnInvalidConnection;
            };

            // Hidden while the panel is open and shown again by closeSettings.
            txtMainOutput.Hide();

        }
        private void toolStripClear_Click(object sender, EventArgs e)
        {
            txtMainOutput.Clear();
        }
        /// <summary>
        /// Reads the config file afresh, so the values Save has just written are seen; under Mono
        /// RefreshSection does not reload ConfigurationManager.AppSettings.
        /// </summary>
        public void saveSettings(object sender, EventArgs e)
        {
            // A missing key gives null through ?.Value rather than throwing. InitializeConfig
            // never adds InputFiles, so that field is null unless the file already has it.
            KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
            subDomain = settings["Subdomain"]?.Value;
            inputFiles = settings["InputFiles"]?.Value;
            apiKey = settings["APIKey"]?.Value;
            autoUpload = settings["AutoUpload"]?.Value;
            // The title shows the current subdomain, for example "Privefen - DTA - abc".
            this.Text = "Privefen - DTA - " + subDomain;
        }

        /// <summary>
        /// Restores the toolbar and output box that toolStripSetting_Click disabled and hid.
        /// </summary>
        public void closeSettings(object sender, EventArgs e)
        {
            toolStripSetting.Enabled = true;
            toolStripSetting.Checked = false;
            toolStripMenu.Enabled = true;
            txtMainOutput.Show();
        }

        /// <summary>
        /// Creates one FileSystemWatcher per action title and file extension, watching the folder
        /// stored under that title's setting. Opening the settings panel disposes them.
        /// </summary>
        private void RunDTA(object sender, EventArgs e)
        {
            // Opened fresh so that folder paths saved from the panel are seen.
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;

            // Checks for null as well as empty, since saveSettings stores null for a missing key.
            if (subDomain == null || subDomain == "" || apiKey == null || apiKey == "")
            {
                WriteTextSafe("Please make sure the subdomain, and API Key are properly set up!\n");
                return;
            }
            try
            {
                // A failed test throws, which skips the action fetch. actionTypes then keeps the
                // list from the last successful fetch, and watchers are still built from it.
                testConnectionSyncronously(this, EventArgs.Empty);
                actionTypes = ActionTypes.GetSupportedActionTypes();
            }
            catch (Exception ex)
            {
                WriteTextSafe("Error getting supported Actions... \n" + ex.Message);
            }
            // There is one watcher per action and extension. An action with types csv and txt
            // whose folder is set gets two watchers on that folder.
            if (actionTypes != null && actionTypes.Count != 0)
            {
                foreach (ActionTypes action in actionTypes)
                {
                    foreach (string type in action.supportedTypes)
                    {
                        try
                        {
                            // An action whose title has no setting, or an empty one, is skipped
                            // without a message.
                            if (settings[action.title] != null && settings[action.title].Value != "")
                            {
                                // set up file watcher for the Agent Location
                                FileSystemWatcher FileWatcher = new FileSystemWatcher(settings[action.title].Value)
                                {
                                    EnableRaisingEvents = true
                                };
                                watchers.Add(FileWatcher);

                                // Entries carry no dot, so the type "csv" becomes the filter
                                // "*.csv".
                                string filetypeToWatch = "*." + type;
                                FileWatcher.Filter = filetypeToWatch;
                                // Each handler closes over this iteration's action, so every event
                                // carries the action name of the folder it came from.
                                FileWatcher.Created += (object sender, FileSystemEventArgs args) =>
                                {
                                    FileWatcher_Created(sender, args, action.name);
                                };
                                FileWatcher.Deleted += (object sender, FileSystemEventArgs args) =>
                                {
                                    FileWatcher_Deleted(sender, args, action.name);
                                };
                                FileWatcher.Changed += (object sender, FileSystemEventArgs args) =>
                                {
                                    FileWatcher_Changed(sender, args, action.name);
                                };
                            }

                        }
                        catch (Exception ex)
                        {
                            // Matched on the exact message text, so only that wording is turned
                            // into the friendly message, and any other failure writes its raw
                            // message. The catch runs per extension, so an unreadable folder for
                            // an action with three types writes three messages.
                            if (ex.Message == "The directory name  is invalid. (Parameter 'path')")
                            {
                                WriteTextSafe("Could not read directory for " + action.title + ". Please make sure it has been set up correctly!");
                            }
                            else
                            {
                                WriteTextSafe(ex.Message);
                            }
                        }
                    }
                }
            }
        }

        private void FileWatcher_Changed(object sender, FileSystemEventArgs e, string actionName)
        {
        }
        private void FileWatcher_Deleted(object sender, FileSystemEventArgs e, string actionName)
        {
        }
        // Watches the specified input Folder for new file creations.
        // Updates the UI to show the file has been handled. 
        private void FileWatcher_Created(object sender, FileSystemEventArgs e, string actionName)
        {
            // Guards against duplicate Created events for the same path while an upload or poll is
            // in progress. The events arrive on several threads, so the check and add are one
            // locked step.
            bool isNew;
            lock (filesToProcess)
            {
                isNew = !filesToProcess.Contains(e.FullPath);
                if (isNew) filesToProcess.Add(e.FullPath);
            }
            if (isNew)
            {
                try
                {
                    // Removal happens only on a true return. When sendFileToMake throws, the path
                    // stays listed, and later Created events for it take the already-processed
                    // branch.
                    if (sendFileToMake(e.Name, e.FullPath, actionName))
                    {
                        lock (filesToProcess) filesToProcess.Remove(e.FullPath);
                    }
                }
                catch (Exception ex)
                {
                    // This runs on the watcher thread, so the message goes through Invoke.
                    WriteTextSafe("Failed! \n" + ex.Message);
                }
            }
            else
            {
                WriteTextSafe("Found " + e.Name + " but this file has already been / being processed! \n");
            }
        }

        // Write to the TxtOutput textbox on the form - This kindof goes against the MVC architecture style as the 
        // UI logic is in the backend, but it was done for ease of writing to the textbox from other places, rather than passing the textbox around

        public void testConnectionSyncronously(object sender, EventArgs e)
        {
            WriteTextSafe("Attempting to connect to the site...\n");
            // Blocks the calling thread, usually the UI thread, until the GET finishes.
            // RunSynchronously runs the task inline, and .Result waits on GetAsync.
            Task<HttpResponseMessage> syncTask = new Task<HttpResponseMessage>(() =>
            {
                return httpClient.GetAsync("https://" + subDomain + ".dataportal.example/Modules/").Result;
            });
            try
            {
                syncTask.RunSynchronously();
                // Any success status code counts as connected, whatever the body says.
                if (syncTask.Result.IsSuccessStatusCode)
                {
                    //Fire valid connection event
                    if (OnValidConnectionTest != null)
                    {
                        // Event handler
                        OnValidConnectionTest();
                    }
                }
                else
                {
                    //Fire Invalid Connection Event
                    if (OnInvalidConnectionTest != null)
                    {
                        // Event handler
                        OnInvalidConnectionTest();
                    }
                }

            }
            catch (Exception ex)
            {
                // Network failures and timeouts land here and raise the same Invalid event as a
                // bad status code.
                if (OnInvalidConnectionTest != null)
                {
                    // Event handler
                    OnInvalidConnectionTest();
                }
                throw ex;
            }
        }

        /// <summary>
        /// A call from another thread re-enters through Invoke on the UI thread, which blocks the
        /// caller until the append is done. Only those calls get a DateTime.Now timestamp and a " -
        /// " prefix, so "Sending x" from a watcher becomes "&lt;current time&gt; - Sending x".
        /// </summary>
        public void WriteTextSafe(string text)
        {
            // we perform this check in case the background logic takes place on another thread.
            // Invoke will create a delegate action, so the action can be passed to the UI controller to do. 
            if (txtMainOutput.InvokeRequired)
            {
                txtMainOutput.Invoke(new Action(() => WriteTextSafe(DateTime.Now.ToString() + " - " + text)));
            }
            else
            {
                // Setting Text rewrites the whole box. Text is added exactly as given, so callers
                // supply their own newlines.
                txtMainOutput.Text += text;
            }
        }
        /// <summary>
        /// Returns true once the file has been dealt with, whether the server accepted it or not.
        /// It throws when the file cannot be read, the response is null or the move into Uploaded
        /// fails, and the caller then keeps the path listed.
        /// </summary>
        public bool sendFileToMake(string FileName, string filePath, string actionName)
        {
            WriteTextSafe("Sending " + filePath + " To our servers...\n");

            // Read all the bytes from the file
            byte[] fileBytes;
            string location;

            try
            {
                // Created fires as soon as a copy starts; the read waits until the writer lets go.
                fileBytes = null;
                // Retries every second while the file's writer still holds it. If the file has
                // gone, the exception filter is false and the IOException propagates.
                while (fileBytes == null)
                {
                    try
                    {
                        fileBytes = File.ReadAllBytes(filePath);
                    }
                    catch (IOException) when (File.Exists(filePath))
                    {
                        Thread.Sleep(1000);
                    }
                }
                // The GUID ties the upload to the later status polls. The same string is sent as
                // requestId to both endpoints.
                Guid guid = Guid.NewGuid();

                JsonObject contentJson = new JsonObject();
                contentJson.Add("secretKey", apiKey);
                contentJson.Add("requestId", guid.ToString());
                contentJson.Add("fileName", FileName);
                contentJson.Add("actionName", actionName);
                // Base64 grows the body by a third: every 3 bytes become 4 characters, so a 3 MB
                // file becomes about 4 MB of text.
                contentJson.Add("payload", Convert.ToBase64String(fileBytes));


                HttpRequestMessage req = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    Content = new StringContent(contentJson.ToJsonString(), Encoding.UTF8, "application/json"),
                    RequestUri = new Uri("https://" + subDomain + ".dataportal.example/dta/api/agent/upload")
                };

                // Send request to the api url 
                var response = httpClient.Send(req).Content.ReadAsStream();


                // Send is synchronous and blocks this watcher thread. Success is judged from the
                // body text alone, not from the status code.
                if (response != null)
                {
                    // Read the response data
                    using (StreamReader reader = new StreamReader(response))
                    {
                        // Any body containing "Uploaded" counts as accepted. Anything else goes to
                        // the Failed branch below.
                        string responseMessage = reader.ReadToEnd();

                        // Check the response to see if it was a successful upload
                        if (responseMessage.Contains("Uploaded"))
                        {
                            WriteTextSafe("Completed Upload of " + FileName + "\n");
                            //Rename the file and store it in uploaded files
                            try
                            {

                                FileInfo file_info = new FileInfo(filePath);
                                // For filePath C:\in\a.csv (11 characters) and name a.csv (5),
                                // start is 6, and Remove keeps C:\in\, to which "\Uploaded\a.csv"
                                // is appended. The Uploaded folder must already exist, or Move
                                // throws.
                                int start = filePath.Length - file_info.Name.Length;

                                location = filePath.Remove(start);
                                location = location + "\\Uploaded\\" + file_info.Name;

                                // If a file of that name is already in Uploaded, the source stays
                                // put, and later moves take it from there.
                                if (!File.Exists(location))
                                {
                                    File.Move(filePath, location);
                                }
                                else
                                {
                                    // location is the source the later Completed and Failed moves
                                    // use.
                                    location = filePath;
                                }

                            }
                            catch (Exception)
                            {
                                throw;
                            }


                            WriteTextSafe(responseMessage + "\n");
                            WriteTextSafe("Processing now! \n");
                            //check the file status to see if it has been processed - wait until it's been processed to retrieve the uploaded.
                            try
                            {
                                // Polls the status endpoint with the same requestId until the
                                // server, or the timeout below, says completed or failed.
                                FileStatus status = checkFileStatus(guid.ToString());
                                
                                while (status.status != "completed" && status.status != "failed")
                                {
                                    WriteTextSafe("File upload is being processed...\n");
                                    if (status.statusDetail != null) WriteTextSafe(status.statusDetail + "\n");
                                    status = checkFileStatus(guid.ToString());
                                    // Each wait is 15000 ms plus half the reported lapsedTime, so
                                    // a lapsedTime of 20000 gives a 25000 ms sleep. At 3,600,000
                                    // or more, the status is marked failed locally with "Timed
                                    // out", which ends the loop.
                                    if (status.lapsedTime < (1000*60*60))
                                    {
                                        // just add a wait in between requests so we don't absolutely destroy the servers
                                        Thread.Sleep(Convert.ToInt32(15000 + (status.lapsedTime * 0.5)));
                                    }
                                    else
                                    {
                                        status.status = "failed";
                                        status.statusDetail = "Timed out";
                                    }

                                }

                                // if it has completed / failed reset the status and move the file 
                                if (status.status == "completed")
                                {
                                    WriteTextSafe(status.statusDetail + "\n");
                                    WriteTextSafe("File process complete, attempting to move! \n");
                                    WriteTextSafe("Completed!\n");

                                    FileInfo file_info = new FileInfo(filePath);
                                    int start = filePath.Length - file_info.Name.Length;

                                    // Uses the same directory arithmetic as the Uploaded move.
                                    // Nothing is moved if Completed already holds that name, and
                                    // the method returns true below either way.
                                    string completedLocation = filePath.Remove(start);
                                    completedLocation = completedLocation + "\\Completed\\" + file_info.Name;

                                    //Process Output now!
                                    if (!File.Exists(completedLocation))
                                    {
                                        File.Move(location, completedLocation);
                                    }
                                }
                                if (status.status == "failed")
                                {
                                    WriteTextSafe("There was an error processing this file\n");
                                    WriteTextSafe(status.statusDetail + "\n");
                                    WriteTextSafe("if the error persists please contact support!\n");
                                    FileInfo file_info = new FileInfo(filePath);
                                    int start = filePath.Length - file_info.Name.Length;

                                    string failedLocation = filePath.Remove(start);
                                    failedLocation = failedLocation + "\\Failed\\" + file_info.Name;

                                    //Process Output now!
                                    if (!File.Exists(failedLocation))
                                    {
                                        File.Move(location, failedLocation);
                                    }
                                    // Failed processing still counts as handled, so the path
                                    // leaves filesToProcess.
                                    return true;
                                }
                            }
                            catch(Exception ex)
                            {
                                WriteTextSafe("Failed to rename item...\n" + ex.Message);
                                // Errors while polling or moving are written out and also return
                                // true. The path is then released, so a later file with the same
                                // name is uploaded again.
                                return true;
                            }


                            return true;
                        }
                        else
                        {
                            // we will need to catch this excption and move the file to a failed folder.
                            WriteTextSafe("Failed to upload\n");
                            if(responseMessage != null)
                            {
                                WriteTextSafe(responseMessage + "\n");
                            }
                            FileInfo file_info = new FileInfo(filePath);
                            int start = filePath.Length - file_info.Name.Length;

                            location = filePath.Remove(start);
                            location = location + "\\Failed\\" + file_info.Name;

                            //Process Output now!
                            if (!File.Exists(location))
                            {
                                // The rejected original goes straight to Failed. If Failed already
                                // holds that name, the file stays in the watched folder.
                                File.Move(filePath, location);
                            }
                            return true;
                        }

                    }
                }
                else
                {
                    // A null stream throws here and is rethrown below, which leaves the path in
                    // filesToProcess.
                    throw new Exception("Empty Response!");
                }

            }
            catch (Exception ex)
            {
                throw ex;
                
            }

        }

        /// <summary>
        /// Posts secretKey and requestId to the status endpoint and turns the reply into a
        /// FileStatus. The task runs synchronously on the calling watcher thread.
        /// </summary>
        public FileStatus checkFileStatus(string uid)
        {
            JsonObject contentJson = new JsonObject();
            contentJson.Add("secretKey", apiKey);
            contentJson.Add("requestId", uid);

            Task<String> sendTask = new Task<string>(() =>
            {
                HttpRequestMessage req = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    Content = new StringContent(contentJson.ToJsonString(), Encoding.UTF8, "application/json"),
                    RequestUri = new Uri("https://" + subDomain + ".dataportal.example/dta/api/agent/status")
                };
                var response = httpClient.Send(req).Content.ReadAsStream();


                using (StreamReader reader = new StreamReader(response))
                {
                    return reader.ReadToEnd();
                }

            });

            sendTask.RunSynchronously();
            // Only an exact "No matching record" body is mapped to a failed status with lapsedTime
            // 0. Any other body must be FileStatus JSON, and the default options match the names
            // status, statusDetail and lapsedTime case-sensitively.
            if(sendTask.Result == "No matching record")
            {
                return new FileStatus() {statusDetail = sendTask.Result, status = "failed", lapsedTime = 0 };
            }
            else
            {
                return JsonSerializer.Deserialize<FileStatus>(sendTask.Result);
            }
        }
    }
}
