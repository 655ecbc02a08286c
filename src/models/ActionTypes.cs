/*
 * Describes the upload actions the server offers and fetches the list of them.
 * GetSupportedActionTypes reads Subdomain and APIKey from the exe config, sends the key as a JSON
 * body on a GET to the actions endpoint, and deserializes the reply. The form uses each title as
 * the config key of a watched folder, each name as the actionName of uploads and each
 * supportedTypes entry as a file extension.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Data_Transfer_Client_2023.models
{
    public class ActionTypes
    {
        public string name { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Extensions are listed without the dot. RunDTA builds each watcher's filter as "*." plus
        /// the entry.
        /// </summary>
        public List<string> supportedTypes { get; set; }

        public static List<ActionTypes> GetSupportedActionTypes()
        {
            string subDomain;
            string apiKey;
            using HttpClient httpClient = new HttpClient();
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = configuration.AppSettings.Settings;

                // Indexing a missing key yields null, and reading .Value then throws. The form's
                // InitializeConfig adds both keys before the first call.
                subDomain = settings["Subdomain"].Value;
                apiKey = settings["APIKey"].Value;

                if (apiKey == null || apiKey == "")
                {
                    throw new Exception("Api Key is not Set!\n");
                }
            }
            catch (Exception)
            {
                throw;
            }

            JsonObject contentJson = new JsonObject();
            contentJson.Add("secretKey", apiKey);

            HttpRequestMessage req = new HttpRequestMessage()
            {
                Method = HttpMethod.Get,
                Content = new StringContent(contentJson.ToJsonString(), Encoding.UTF8, "application/json"),
                RequestUri = new Uri("https://" + subDomain + ".dataportal.example/dta/api/agent/actions")
            };
            var response = httpClient.Send(req).Content.ReadAsStream();

            try
            {
                if (response != null)
                {
                    // Read the response data
                    using (StreamReader reader = new StreamReader(response))
                    {
                        string responseMessage = reader.ReadToEnd();

                        // Checked by substring, in this order. Any body containing "Not
                        // Authorised" or "failed" becomes an exception, and only other bodies are
                        // parsed.
                        if (responseMessage.Contains("Not Authorised"))
                        {
                            throw new Exception("Error - Unauthorised - please check API Key!\n");
                        }
                        else
                        {
                            if (responseMessage.Contains("failed"))
                            {
                                throw new Exception("Failed to retrieve actions\n" + responseMessage + "\n");
                            }

                            // The default options match the JSON names name, title and
                            // supportedTypes case-sensitively.
                            return JsonSerializer.Deserialize<List<ActionTypes>>(responseMessage);
                        }

                    }

                }
                else
                {
                    throw new Exception("We didn't get a valid Action Type Back!\n");
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }


}
