/*
 * Searches one music source through the metadata service and turns the JSON array it returns into
 * OnRadioSearchResult objects. Each object takes its name, artist, image and url fields one for
 * one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using me.lanrovia;

namespace MetadataIntegrity
{
    public class OnRadio
    {
        // An empty list (never null) when nothing is found or the service fails: Home counts the result.
        public List<OnRadioSearchResult> Search(string query)
        {
            List<OnRadioSearchResult> lstResult = new List<OnRadioSearchResult>();
            try
            {
                // The query is percent-escaped, so spaces or & cannot break the query string;
                // "a&b" is sent as "a%26b".
                string content = Config.Get("onradio/search?q=" + Uri.EscapeDataString(query));

                foreach (JToken item in JArray.Parse(content))
                {
                    OnRadioSearchResult result = new OnRadioSearchResult();
                    result.Name = (string)item["name"];
                    result.ArtistName = (string)item["artist"];
                    result.Image = (string)item["image"];
                    result.TrackURL = (string)item["url"];
                    // A missing key gives a null field, not an error; a failure partway through
                    // keeps the items already added.
                    lstResult.Add(result);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("OnRadio", "Search", ex.Message + "---" + ex.InnerException);
            }
            return lstResult;
        }
    }
}
