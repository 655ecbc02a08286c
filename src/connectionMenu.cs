/*
 * Loads the subdomain, API key, auto-upload flag and one folder path per supported action type
 * from the executable's app settings, and writes them back on Save. The constructor builds a row
 * for each action type: a label, a text box and a "..." browse button. Each text box is named
 * after its action's title. btnSave_Click finds those boxes again by matching names against the
 * same actions list, so a title is both a setting key and a control name. Saving also makes sure
 * Completed, Failed and Uploaded subfolders exist under each non-empty folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Data_Transfer_Client_2023.models;

namespace Data_Transfer_Client_2023
{
    public partial class connectionMenu : UserControl
    {
        /// <summary>
        /// Held for the control's lifetime: the constructor reads from this object, and
        /// btnSave_Click edits and saves the same one.
        /// </summary>
        Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        public List<ActionTypes> actions = new List<ActionTypes>();
        public bool connection;

        public connectionMenu()
        {
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            InitializeComponent();

            try
            {
                // If this throws, actions stays the empty list, so no action rows are built and
                // the Test button turns red.
                actions = new List<ActionTypes>(models.ActionTypes.GetSupportedActionTypes());
            }
            catch (Exception)
            {
                btnTest.BackColor = Color.Red;
            }

            if (settings != null)
            {
                // An empty stored value is treated like a missing key and leaves the box blank.
                if (settings["Subdomain"] != null && settings["Subdomain"].Value != "")
                {
                    txtSubdomain.Text = settings["Subdomain"].Value;
                }

                if (settings["APIKey"] != null && settings["APIKey"].Value != "")
                {
                    txtApiKey.Text = settings["APIKey"].Value;
                }

                // Only the exact string "True" checks the box, which is the form bool.ToString()
                // writes on Save; "true" would read as unchecked.
                if (settings["AutoUpload"] != null && settings["AutoUpload"].Value == "True")
                {
                    chckAutoUpload.Checked = true;
                }
                else
                {
                    chckAutoUpload.Checked = false;
                }

                // Row x's top is x*45+65, so the first row sits at 110 and the second at 155,
                // below the auto-upload row near 83.
                int offset = 65;
                int height = 45;
                int positionOffset = 5;



                if (actions != null && actions.Count > 0)
                {
                    // x starts at 1 so the first row already gets one row height of offset;
                    // actions[x - 1] maps back to the zero-based list.
                    for (int x = 1; x <= actions.Count(); x++)
                    {
                        Label lbl = new Label();
                        lbl.Text = actions[x - 1].title;
                        lbl.TextAlign = ContentAlignment.MiddleRight;
                        lbl.BringToFront();
                        lbl.Location = new Point(5, (x * height) + offset);
                        lbl.Width = 100;
                        lbl.Height = 35;

                        TextBox actionTextBox = new TextBox();
                        // Save uses this Name to recognise the box and as the settings key for its
                        // value.
                        actionTextBox.Name = actions[x - 1].title;
                        if (settings[actions[x - 1].title] != null && settings[actions[x - 1].title].Value != "")
                        {
                            actionTextBox.Text = settings[actions[x - 1].title].Value;
                        }
                        else
                        {
                            actionTextBox.Text = "";
                        }
                        actionTextBox.Width = 300;
                        actionTextBox.Height = 35;
                        // The text box starts at 105 (label width 100 plus 5) and the button at
                        // 405 (300 + 100 + 5).
                        actionTextBox.Location = new Point(lbl.Width + positionOffset, (x * height) + offset);
                        actionTextBox.Visible = true;

                        Button actionBtnBox = new Button();
                        actionBtnBox.Text = "...";
                        actionBtnBox.Height = 29;
                        actionBtnBox.Width = 50;
                        actionBtnBox.Location = new Point(actionTextBox.Width + lbl.Width + positionOffset, (x * height) + offset);
                        actionBtnBox.TextAlign = ContentAlignment.MiddleCenter;
                        actionBtnBox.Visible = true;
                        // The lambda captures this iteration's actionTextBox, so each button fills
                        // only its own row.
                        actionBtnBox.Click += (sender, e) => ActionBtnBox_Click(this, actionTextBox);
                        actionBtnBox.BringToFront();


                        Controls.Add(lbl);
                        Controls.Add(actionTextBox);
                        Controls.Add(actionBtnBox);
                        actionBtnBox.BringToFront();
                    }
                }
            }
        }

        private void ActionBtnBox_Click(object sender, TextBox actionTextBox)
        {
            using FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            DialogResult result = folderBrowserDialog.ShowDialog();
            string path = folderBrowserDialog.SelectedPath;

            // Cancelling the dialog leaves the existing text untouched.
            if (result == DialogResult.OK && path != null)
            {
                actionTextBox.Text = path;
            }
        }

        public void btnSave_Click(object sender, EventArgs e)
        {
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;

            btnSave.Enabled = false;

            // A folder that can't be made or a config that can't be written turns the button red;
            // either way it is enabled again for another try.
            try
            {
                // Each key is removed before it is added, so it ends up holding only the new
                // value.
                settings.Remove("Subdomain");
                settings.Remove("APIKey");
                settings.Remove("AutoUpload");
                settings.Add("Subdomain", txtSubdomain.Text);
                settings.Add("APIKey", txtApiKey.Text);
                settings.Add("AutoUpload", chckAutoUpload.Checked.ToString());


                // Only boxes whose Name matches an action title are saved here, so txtSubdomain
                // and txtApiKey are skipped.
                foreach (var Control in Controls.OfType<TextBox>())
                {
                    if (actions.Any(action => action.title == Control.Name))
                    {
                        settings.Remove(Control.Name);
                        settings.Add(Control.Name, Control.Text);

                        // An empty row has no folder, so no subfolders are made for it.
                        if (Control.Text == "")
                        {
                            continue;
                        }

                        // The path is joined with "/" onto whatever was typed; CreateDirectory
                        // also creates missing parents, so a folder that doesn't exist yet gets
                        // created too.
                        if (!Directory.Exists($"{Control.Text}/Completed"))
                        {
                            Directory.CreateDirectory($"{Control.Text}/Completed");
                        }

                        if (!Directory.Exists($"{Control.Text}/Failed"))
                        {
                            Directory.CreateDirectory($"{Control.Text}/Failed");
                        }

                        if (!Directory.Exists($"{Control.Text}/Uploaded"))
                        {
                            Directory.CreateDirectory($"{Control.Text}/Uploaded");
                        }
                    }
                }

                // Modified mode writes only changed settings, and RefreshSection makes later
                // ConfigurationManager.AppSettings reads see the new values instead of cached
                // ones.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

                btnSave.BackColor = Color.LightGreen;
            }
            catch (Exception)
            {
                btnSave.BackColor = Color.Red;
            }
            btnSave.Enabled = true;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Disposing removes the control from its parent, so the panel is gone rather than
            // hidden; reopening needs a new instance.
            Dispose();

        }

        /// <summary>
        /// Besides the constructor's failure path, this method and OnInvalidConnection are the only
        /// places that colour btnTest.
        /// </summary>
        public void OnValidConnection()
        {
            btnTest.BackColor = Color.LightGreen;
        }

        public void OnInvalidConnection()
        {
            btnTest.BackColor = Color.Red;
        }

        private void connectionMenu_Load(object sender, EventArgs e)
        {

        }
    }
}
