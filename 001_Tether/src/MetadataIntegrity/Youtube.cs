/*
 * Calls the YouTube Data API through the metadata service and maps its JSON into result objects.
 * Search returns videos and playlists for a query. A playlist's id can then go to
 * getplaylistitems, which lists up to 50 of its videos as watch URLs. Both methods skip items of
 * other kinds and return whatever they collected before an error.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using me.lanrovia;

namespace MetadataIntegrity
{
    public class Youtube
    {
        const string strWatchUrl = "https://www.youtube.com/watch?v=";

        // Videos get the watch URL as TrackURL, playlists their playlist id and isplaylist = true.
        // An empty list (never null) when nothing is found or the service fails: Home counts the result.
        public List<YouTubeSearchResult> Search(string query, int max)
        {
            List<YouTubeSearchResult> lstResult = new List<YouTubeSearchResult>();
            try
            {
                // max is passed to maxResults as given, so the API's own limits apply to it.
                string content = Config.Get("youtube/v3/search?part=snippet&q=" + Uri.EscapeDataString(query) + "&maxResults=" + max);

                // A response without "items" makes foreach throw on null, which ends in the catch
                // with an empty list.
                foreach (JToken item in JObject.Parse(content)["items"])
                {
                    YouTubeSearchResult result = new YouTubeSearchResult();
                    result.Title = (string)item.SelectToken("snippet.title");
                    result.Image = (string)item.SelectToken("snippet.thumbnails.default.url");

                    string kind = (string)item.SelectToken("id.kind");
                    // The kind decides how TrackURL is filled: an id with kind "youtube#video" and
                    // videoId "abc" gives strWatchUrl + "abc".
                    if (kind == "youtube#video")
                    {
                        result.TrackURL = strWatchUrl + (string)item.SelectToken("id.videoId");
                    }
                    else if (kind == "youtube#playlist")
                    {
                        result.TrackURL = (string)item.SelectToken("id.playlistId");
                        result.isplaylist = true;
                    }
                    else
                    {
                        // Any other kind, such as a channel, is dropped before Add.
                        continue;
                    }
                    lstResult.Add(result);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Youtube", "Search", ex.Message + "---" + ex.InnerException);
            }
            return lstResult;
        }

        public List<YoutubeTrack> getplaylistitems(string playlistId)
        {
            List<YoutubeTrack> lstTracks = new List<YoutubeTrack>();
            try
            {
                // Only the first page, at most 50 items, is read; longer playlists stop there.
                string content = Config.Get("youtube/v3/playlistItems?part=snippet&playlistId=" + Uri.EscapeDataString(playlistId) + "&maxResults=50");

                foreach (JToken item in JObject.Parse(content)["items"])
                {
                    if ((string)item.SelectToken("snippet.resourceId.kind") != "youtube#video")
                    {
                        continue;
                    }
                    YoutubeTrack track = new YoutubeTrack();
                    track.Title = (string)item.SelectToken("snippet.title");
                    track.Image = (string)item.SelectToken("snippet.thumbnails.default.url");
                    // Here the video ID sits under snippet.resourceId, not under id as in Search
                    // results.
                    track.TrackURL = strWatchUrl + (string)item.SelectToken("snippet.resourceId.videoId");
                    lstTracks.Add(track);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("Youtube", "getplaylistitems", ex.Message + "---" + ex.InnerException);
            }
            return lstTracks;
        }
    }
}
