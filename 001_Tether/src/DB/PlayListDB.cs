/*
 * Mirrors the current user's playlists and their songs between a local store at
 * clsStaticFunctions.db.con and a web API behind DataLogic. mapPlayList fetches the server's
 * playlists, inserts missing ones and deletes local ones the server no longer lists. It passes
 * each kept or new playlist to mapPlaylistDetails, which does the same for that playlist's items.
 * Most edits send a request first and write the local row only after an OK reply, while history
 * items and a few helpers stay local. InsertPlayListItem and the history insert put new items at
 * order 0 after ShiftPlayListItemsIndex moves the rest down.
 */
namespace me.lanrovia.tether.DB
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using me.lanrovia.tether;
    using me.lanrovia.tether.DB;
    using me.lanrovia.tether.DB.Tables;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using Tether;
    using Xamarin;

    /// <summary>
    /// Holds no fields. Every method reads the shared connection and clsUserMetaData.iServerUserID,
    /// so any instance behaves like any other. Failures are caught, reported through Insights and
    /// DataLogic.InsertError, and turned into null, 0 or false.
    /// </summary>
    internal class PlayListDB
    {
        public PlayListDB() { }

        #region Map

        /// <summary>
        /// Makes two passes over the two lists, matched on the server playlist ID stored locally as
        /// UserPlaylistExternalID. The first pass keeps or creates playlists and syncs each one's
        /// items. The second removes local playlists the server no longer returns. Both are nested
        /// loops, so cost grows with the local count times the server count.
        /// </summary>
        public void mapPlayList()
        {
            try
            {
                List<PlayLists> lstPlayList_Local = new List<PlayLists>();
                // SelectPlayLists returns null after a failure. The later Count access then
                // throws, and the catch block ends the sync.
                lstPlayList_Local = SelectPlayLists();

                List<TetherWebAPI_SelectUserPlaylist_Result> lstWebUserPlaylist = null;

                // A null reply, or any status other than OK, leaves the server list null and skips
                // the whole merge, so a failed request never deletes local playlists.
                HttpResponseMessage httpMessage = DataLogic.SelectUserPlaylist();
                if (httpMessage != null)
                {
                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            // Reads the body by waiting on the task, so the calling thread blocks
                            // until the content has arrived.
                            string result = httpMessage.Content.ReadAsStringAsync().Result;
                            lstWebUserPlaylist = JsonConvert.DeserializeObject<List<TetherWebAPI_SelectUserPlaylist_Result>>(result);
                            break;
                        // Unauthorized, NotFound, UpgradeRequired and InternalServerError are
                        // listed but do nothing. Any unlisted status passes through the switch the
                        // same way, leaving the list null.
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }

                    if (lstWebUserPlaylist != null)
                    {
                        if (lstWebUserPlaylist.Count > 0)
                        {
                            for (int i = 0; i < lstWebUserPlaylist.Count; i++)
                            {
                                bool bExist = false;
                                for (int y = 0; y < lstPlayList_Local.Count; y++)
                                {
                                    // A match means the playlist already exists locally. Its items
                                    // are still synced, using the IDs held on the local row.
                                    if (lstWebUserPlaylist[i].UserPlaylist_ID == lstPlayList_Local[y].UserPlaylistExternalID)
                                    {

                                        bExist = true;
                                        mapPlaylistDetails(lstPlayList_Local[y].UserPlaylistLocalID, lstPlayList_Local[y].UserPlaylistExternalID);
                                        break;
                                    }
                                }

                                if (!bExist)
                                {


                                    // The row is built from the server values and the current
                                    // user. UserPlaylistLocalID is not set here, which is why the
                                    // new row is found again by name just below.
                                    PlayLists newPlay = new PlayLists();
                                    newPlay.UserPlaylist_Name = lstWebUserPlaylist[i].UserPlaylist_Name;
                                    newPlay.UserPlaylist_UserCreated = lstWebUserPlaylist[i].UserPlaylist_UserCreated;
                                    newPlay.UserExternalID = clsUserMetaData.iServerUserID;
                                    newPlay.UserPlaylistExternalID = lstWebUserPlaylist[i].UserPlaylist_ID;
                                    // Inserted without any server request, because this playlist
                                    // came from the server and already has its server ID.
                                    clsStaticFunctions.db.con.Insert(newPlay);

                                    // The lookup is by name among the current user's playlists.
                                    // With duplicate names it returns whichever matching row comes
                                    // last in that query's sort. With no match it returns 0; if no
                                    // row has that ID the playlist is null, and the next call
                                    // throws into the catch block, ending the sync.
                                    int localPlayListID = SelectPlayListIdByName(lstWebUserPlaylist[i].UserPlaylist_Name);
                                    PlayLists playList = SelectPlayListByID(localPlayListID);

                                    mapPlaylistDetails(localPlayListID, playList.UserPlaylistExternalID);


                                }
                            }
                        }


                        // This pass sits outside the Count > 0 check, so an OK reply with an empty
                        // list removes every local playlist of the user. Example: local playlists
                        // with server IDs 5 and 9 and a server list holding only 5 lead to
                        // DeletePlayList for 9 alone.
                        for (int i = 0; i < lstPlayList_Local.Count; i++)
                        {
                            bool bExist = false;
                            for (int y = 0; y < lstWebUserPlaylist.Count; y++)
                            {
                                if (lstPlayList_Local[i].UserPlaylistExternalID == lstWebUserPlaylist[y].UserPlaylist_ID)
                                {
                                    bExist = true;
                                    break;
                                }
                            }

                            if (!bExist)
                            {
                                // DeletePlayList also sends delete requests for the playlist and
                                // its songs, so this pass changes the server as well as the local
                                // store.
                                DeletePlayList(lstPlayList_Local[i].UserPlaylistExternalID, lstPlayList_Local[i].UserPlaylistLocalID);

                            }
                        }
                    }





                }
            }
            catch (Exception e)
            {
                // Any exception stops the sync where it is. Rows already inserted or deleted
                // before the failure stay as they are.
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "mapPlayList", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Applies the same two-pass merge as mapPlayList to one playlist's items, keyed on the
        /// server's UPDetail_ID against the local UPDetail_ExternalID. Items are read by the
        /// playlist's external ID. Existing items only get their order refreshed, new ones are
        /// inserted with every server field, and local items missing from the server are deleted.
        /// </summary>
        public void mapPlaylistDetails(int iPlaylistID, long iPlaylistExternalID)
        {
            try
            {

                List<PlayListItems> lstPlayListItems_Local = new List<PlayListItems>();
                // Comes back sorted by UPDetail_Order, or null after a failure. A null list makes
                // the merge below throw into the catch block once the server list is present.
                lstPlayListItems_Local = SelectPlayListItems(iPlaylistExternalID);

                List<TetherWebAPI_SelectUserPlaylistDetails_Result> lstWebUserPlaylistDetails = null;

                // Only an OK reply yields a list. Anything else leaves it null, and the whole item
                // merge is skipped.
                HttpResponseMessage httpMessage = DataLogic.SelectUserPlaylistDetails(iPlaylistExternalID);


                if (httpMessage != null)
                {
                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            string result = httpMessage.Content.ReadAsStringAsync().Result;
                            lstWebUserPlaylistDetails = JsonConvert.DeserializeObject<List<TetherWebAPI_SelectUserPlaylistDetails_Result>>(result);
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }

                    if (lstWebUserPlaylistDetails != null)
                    {

                        if (lstWebUserPlaylistDetails.Count > 0)
                        {
                            for (int i = 0; i < lstWebUserPlaylistDetails.Count; i++)
                            {
                                bool bExist = false;
                                for (int y = 0; y < lstPlayListItems_Local.Count; y++)
                                {
                                    if (lstWebUserPlaylistDetails[i].UPDetail_ID == lstPlayListItems_Local[y].UPDetail_ExternalID)
                                    {
                                        bExist = true;
                                        // Only the order is taken from the server for an existing
                                        // item. Name, paths and the other fields stay as stored
                                        // locally.
                                        lstPlayListItems_Local[y].UPDetail_Order = lstWebUserPlaylistDetails[i].UPDetail_Order;
                                        // Writes to the local store only. No sort request is sent,
                                        // because the order came from the server in the first
                                        // place.
                                        UpdatePlayListItem(lstPlayListItems_Local[y]);
                                        break;
                                    }
                                }

                                if (!bExist)
                                {

                                    // The new row gets the playlist's external ID as its parent
                                    // key, which is the key SelectPlayListItems filters on.
                                    PlayListItems newPlayItem = new PlayListItems();

                                    newPlayItem.UserPlaylistExternaID = iPlaylistExternalID;
                                    newPlayItem.UPDetail_ExternalID = lstWebUserPlaylistDetails[i].UPDetail_ID;
                                    newPlayItem.UPDetail_SongName = lstWebUserPlaylistDetails[i].UPDetail_SongName;
                                    newPlayItem.UPDetail_AlbumName = lstWebUserPlaylistDetails[i].UPDetail_AlbumName;
                                    newPlayItem.UPDetail_ArtistName = lstWebUserPlaylistDetails[i].UPDetail_ArtistName;
                                    newPlayItem.UPDetail_LocalPath = lstWebUserPlaylistDetails[i].UPDetail_LocalPath;
                                    newPlayItem.UPDetail_Order = lstWebUserPlaylistDetails[i].UPDetail_Order;
                                    newPlayItem.UPDetail_ServerPath = lstWebUserPlaylistDetails[i].UPDetail_ServerPath;
                                    newPlayItem.UPDetail_AllowShare = lstWebUserPlaylistDetails[i].UPDetail_AllowShare;
                                    newPlayItem.UPDetail_ImageURL = lstWebUserPlaylistDetails[i].UPDetail_ImageURL;
                                    clsStaticFunctions.db.con.Insert(newPlayItem);

                                }
                            }
                        }


                        // Like the playlist pass, this runs even when the server list is empty, so
                        // an empty OK reply removes all of this playlist's local items.
                        for (int i = 0; i < lstPlayListItems_Local.Count; i++)
                        {
                            bool bExist = false;
                            for (int y = 0; y < lstWebUserPlaylistDetails.Count; y++)
                            {
                                if (lstPlayListItems_Local[i].UPDetail_ExternalID == lstWebUserPlaylistDetails[y].UPDetail_ID)
                                {
                                    bExist = true;
                                    break;
                                }
                            }

                            if (!bExist)
                            {
                                // DeletePlayListItem removes the local row only after the server
                                // delete returns OK. An item kept after a refused delete is tried
                                // again on the next sync.
                                DeletePlayListItem(lstPlayListItems_Local[i].UPDetail_LocalID);
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "mapPlaylistDetails", e.Message + "---" + e.InnerException);

            }
        }
        #endregion

        /// <summary>
        /// Pulls the server items of one playlist and inserts locally those whose
        /// UPDetail_ExternalID is not stored yet, placing them after the existing local items.
        /// Unlike mapPlaylistDetails, it never updates or deletes. The playlist is found by local
        /// ID, and its external ID is used both for the request and for the local item lookup.
        /// </summary>
        internal void mapList(int playlistid)
        {

            try
            {
                // SelectPlayListByID gives null when no playlist has this local ID. The request
                // line then throws, and the catch block logs it.
                PlayLists pl = SelectPlayListByID(playlistid);
                List<TetherWebAPI_SelectUserPlaylistDetails_Result> lstWebUserPlaylistDetails = null;

                // Starts empty, so the insert loop below does nothing when the reply isn't OK.
                PlayListItems[] songs = new PlayListItems[0];
                HttpResponseMessage httpMessage = DataLogic.SelectUserPlaylistDetails(pl.UserPlaylistExternalID);

                if (httpMessage != null)
                {
                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            string result = httpMessage.Content.ReadAsStringAsync().Result;
                            lstWebUserPlaylistDetails = JsonConvert.DeserializeObject<List<TetherWebAPI_SelectUserPlaylistDetails_Result>>(result);
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }
                    if (lstWebUserPlaylistDetails != null)
                    {
                        songs = new PlayListItems[lstWebUserPlaylistDetails.Count];

                        for (int i = 0; i < lstWebUserPlaylistDetails.Count; ++i)
                        {
                            PlayListItems playItemDB = new PlayListItems();
                            playItemDB.UPDetail_ExternalID = lstWebUserPlaylistDetails[i].UPDetail_ID;
                            playItemDB.UPDetail_SongName = lstWebUserPlaylistDetails[i].UPDetail_SongName;
                            playItemDB.UPDetail_ImageURL = lstWebUserPlaylistDetails[i].UPDetail_ImageURL;
                            playItemDB.UPDetail_AlbumName = lstWebUserPlaylistDetails[i].UPDetail_AlbumName;
                            playItemDB.UPDetail_ArtistName = lstWebUserPlaylistDetails[i].UPDetail_ArtistName;
                            playItemDB.UPDetail_LocalPath = lstWebUserPlaylistDetails[i].UPDetail_LocalPath;
                            // The order is the current local maximum plus one plus the position in
                            // the server list. Nothing is inserted until later, so the maximum
                            // read here stays fixed. Example: local orders up to 4 and three
                            // server items give 5, 6 and 7. With no local items the maximum is -1,
                            // giving 0, 1 and 2.
                            playItemDB.UPDetail_Order = GetMaxPlayListItemsIndex((int)pl.UserPlaylistExternalID) + 1 + i;
                            // The parent key comes from the server's Fk_Users_UsersPlaylists
                            // value, not from pl.
                            playItemDB.UserPlaylistExternaID = lstWebUserPlaylistDetails[i].Fk_Users_UsersPlaylists;
                            playItemDB.UPDetail_ServerPath = lstWebUserPlaylistDetails[i].UPDetail_ServerPath;
                            playItemDB.UPDetail_AllowShare = lstWebUserPlaylistDetails[i].UPDetail_AllowShare;
                            songs[i] = playItemDB;
                        }
                    }
                    // Read after the request. A null result after a failure makes the loop below
                    // throw, but only when songs isn't empty.
                    List<PlayListItems> localPlaylist = SelectPlayListItems(pl.UserPlaylistExternalID);
                    bool songexist = false;

                    for (int i = 0; i < songs.Length; ++i)
                    {

                        songexist = false;
                        // The inner loop doesn't stop at the first match. The flag needs just one,
                        // so extra matches change nothing.
                        for (int j = 0; j < localPlaylist.Count; ++j)
                        {
                            if (songs[i].UPDetail_ExternalID == localPlaylist[j].UPDetail_ExternalID)
                            {
                                songexist = true;

                            }
                        }
                        if (!songexist)
                        {
                            // Inserts locally only. No add request is sent, because the item
                            // already carries its server ID.
                            clsStaticFunctions.db.con.Insert(songs[i]);

                        }

                    }
                }
            }
           
            
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "mapList", e.Message + "---" + e.InnerException);

            }
        }

        #region PlayList Methods
        /// <summary>
        /// Walks every playlist of the current user and keeps the local ID of the last one whose
        /// name matches exactly; Equals compares case-sensitively. With duplicate names, the result
        /// depends on the sort: UserPlaylist_UserCreated descending, then name. It returns 0 when
        /// nothing matches. On failure it returns whatever ID was found before the exception.
        /// </summary>
        public int SelectPlayListIdByName(string strPlayListName)
        {
            int iPlayListID = 0;
            try
            {

                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserExternalID == clsUserMetaData.iServerUserID
                               orderby PlayLists.UserPlaylist_UserCreated descending, PlayLists.UserPlaylist_Name
                               select PlayLists;

                foreach (PlayLists play in playList)
                {
                    if (play.UserPlaylist_Name.Equals(strPlayListName))
                    {
                        iPlayListID = play.UserPlaylistLocalID;
                    }
                }

            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectPlayListIdByName", e.Message + "---" + e.InnerException);

            }

            return iPlayListID;

        }

        /// <summary>
        /// Returns the current user's playlists sorted by UserPlaylist_UserCreated ascending, then
        /// name. It returns null, not an empty list, when the query fails, so callers that read
        /// Count must expect that.
        /// </summary>
        public List<PlayLists> SelectPlayLists()
        {
            try
            {
                List<PlayLists> lstPlayLists = new List<PlayLists>();

                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserExternalID == clsUserMetaData.iServerUserID
                               orderby PlayLists.UserPlaylist_UserCreated, PlayLists.UserPlaylist_Name
                               select PlayLists;

                foreach (PlayLists play in playList)
                {

                    lstPlayLists.Add(play);

                }
                return lstPlayLists;




            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "SelectPlayLists", e.Message + "---" + e.InnerException);

                return null;


            }

        }
        /// <summary>
        /// Works like SelectPlayLists but keeps only user-created playlists. The first sort key is
        /// then the same for every row, so the list is effectively ordered by name.
        /// </summary>
        public List<PlayLists> SelectPlayListsUserCreated()
        {
            try
            {
                List<PlayLists> lstPlayLists = new List<PlayLists>();

                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserExternalID == clsUserMetaData.iServerUserID && PlayLists.UserPlaylist_UserCreated == true
                               orderby PlayLists.UserPlaylist_UserCreated, PlayLists.UserPlaylist_Name
                               select PlayLists;

                foreach (PlayLists play in playList)
                {

                    lstPlayLists.Add(play);

                }
                return lstPlayLists;

            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "SelectPlayLists", e.Message + "---" + e.InnerException);

                return null;


            }

        }

        /// <summary>
        /// Counts only the current user's user-created playlists, matching
        /// SelectPlayListsUserCreated rather than SelectPlayLists. It returns 0 on failure as well
        /// as when there are none.
        /// </summary>
        public int SelectPlayListsCount()
        {

            try
            {

                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserExternalID == clsUserMetaData.iServerUserID && PlayLists.UserPlaylist_UserCreated == true

                               select PlayLists;

                return playList.Count();
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "SelectPlayListsCount", e.Message + "---" + e.InnerException);
                return 0;

            }

        }


        /// <summary>
        /// Returns the current user's user-created playlists except the one whose server ID equals
        /// the argument, in no set order, or null on failure. An ID that no playlist has returns
        /// all of them.
        /// </summary>
        public List<PlayLists> SelectPlayListsEscapeID(long iEscapePlayListID)
        {
            try
            {
                List<PlayLists> lstPlayLists = new List<PlayLists>();

                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserPlaylistExternalID != iEscapePlayListID && PlayLists.UserExternalID == clsUserMetaData.iServerUserID && PlayLists.UserPlaylist_UserCreated == true
                               select PlayLists;

                foreach (PlayLists play in playList)
                {

                    lstPlayLists.Add(play);

                }
                return lstPlayLists;

            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "SelectPlayListsEscapeID", e.Message + "---" + e.InnerException);

                return null;


            }

        }

        /// <summary>
        /// Looks up one playlist by local ID with SingleOrDefault. It gives null when none matches.
        /// It also gives null, after logging, when more than one does, since SingleOrDefault then
        /// throws into the catch.
        /// </summary>
        public PlayLists SelectPlayListByID(int iPlayListID)
        {

            try
            {
                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserPlaylistLocalID == iPlayListID
                               select PlayLists;

                return playList.SingleOrDefault();
            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectPlayListByID", e.Message + "---" + e.InnerException);
                return null;

            }
        }
        #endregion

        #region PlayListsActions

        /// <summary>
        /// Creates a user-created playlist on the server first, and stores it locally only after an
        /// OK reply supplies its server ID. On any other status nothing is stored. The reply isn't
        /// checked for null, so a null one throws into the catch block.
        /// </summary>
        public void InsertPlayList(string strPlayListName)
        {
            try
            {
                PlayLists newPlayList = new PlayLists();
                newPlayList.UserPlaylist_Name = strPlayListName;
                newPlayList.UserPlaylist_UserCreated = true;
                newPlayList.UserExternalID = clsUserMetaData.iServerUserID;

                HttpResponseMessage httpMessage = DataLogic.AddPlaylist(strPlayListName);

                switch (httpMessage.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        string result = httpMessage.Content.ReadAsStringAsync().Result;
                        // The body is parsed as a decimal and then converted to long, so numeric
                        // text such as "42" becomes 42. Text that isn't a number throws and is
                        // logged, with no local insert.
                        decimal externalID = Convert.ToDecimal(result);
                        long id = Convert.ToInt64(externalID);
                        newPlayList.UserPlaylistExternalID = id;
                        clsStaticFunctions.db.con.Insert(newPlayList);
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        { }
                        break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                        { }
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        { }
                        break;
                }



            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "InsertPlayList", e.Message + "---" + e.InnerException);

            }
        }
        /// <summary>
        /// Renames on the server by external ID and saves the new name locally only on OK. On any
        /// other status, the name set on the loaded object is dropped with it.
        /// </summary>
        public void RenamePlayList(int iPlayListID, string strPlayListName)
        {
            try
            {

                PlayLists PlayList = clsStaticFunctions.db.con.Get<PlayLists>(iPlayListID);
                PlayList.UserPlaylist_Name = strPlayListName;
                HttpResponseMessage httpMessage = DataLogic.RenamePlaylist(PlayList.UserPlaylistExternalID, strPlayListName);

                if (httpMessage != null)
                {
                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            clsStaticFunctions.db.con.Update(PlayList);

                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }

                }

            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "RenamePlayList", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Renames in the local store only, with no request. Compare RenamePlayList, which goes
        /// through the server first.
        /// </summary>
        public void UpdatePlayList(int iPlayListID, string strPlayListName)
        {

            try
            {
                PlayLists PlayList = clsStaticFunctions.db.con.Get<PlayLists>(iPlayListID);
                PlayList.UserPlaylist_Name = strPlayListName;
                clsStaticFunctions.db.con.Update(PlayList);
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "UpdatePlayList", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Makes a new server-backed playlist and copies the source's items into it one at a time
        /// through InsertPlayListItem. Every copied item is therefore added on the server and gets
        /// its own server ID.
        /// </summary>
        public void CopyPlayList(int iPlayListID, string strNewPlayListName)
        {
            try
            {
                InsertPlayList(strNewPlayListName);

                // The new playlist is found by name, so the copy relies on the name being unique
                // for the user; CheckPlayListNameExist tests that. If InsertPlayList stored
                // nothing, the lookup gives 0.
                int id = SelectPlayListIdByName(strNewPlayListName);
                PlayLists NewPlayList = clsStaticFunctions.db.con.Get<PlayLists>(id);

                PlayLists OrgPlaylist = clsStaticFunctions.db.con.Get<PlayLists>(iPlayListID);

                // Items are read highest order first, because each InsertPlayListItem puts its
                // item at 0 and pushes the others up. Example: A 0, B 1, C 2 are inserted as C,
                // then B, then A, ending as A 0, B 1, C 2 again.
                var items = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                            where PlayListItems.UserPlaylistExternaID == OrgPlaylist.UserPlaylistExternalID
                            orderby PlayListItems.UPDetail_Order descending
                            select PlayListItems;
                foreach (PlayListItems item in items)
                {
                    // Each insert also sends one sort request per item already in the new
                    // playlist. Copying n items costs n add requests plus n(n-1)/2 sorts; for
                    // example, 4 items give 0+1+2+3 = 6 sorts.
                    InsertPlayListItem(id, NewPlayList.UserPlaylistExternalID, item.UPDetail_SongName, item.UPDetail_LocalPath, item.UPDetail_ServerPath, item.UPDetail_AlbumName, item.UPDetail_ArtistName, item.UPDetail_AllowShare, item.UPDetail_ImageURL);
                }

            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "CopyPlayList", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Deletes each song on the server and then the playlist, removing each local row only
        /// after its own OK reply. Items are found by the external ID argument while the playlist
        /// row is found by the local ID, so both arguments must describe the same playlist.
        /// </summary>
        public void DeletePlayList(long iPlaylistExternaID, int iPlaylistLocalID)
        {
            try
            {



                var items = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                            where PlayListItems.UserPlaylistExternaID == iPlaylistExternaID
                            select PlayListItems;

                // Loaded before the song loop. If no row has this local ID it is null, and the
                // playlist delete below throws into the catch after the songs have already been
                // handled.
                PlayLists PlayList = SelectPlayListByID(iPlaylistLocalID);

                foreach (PlayListItems item in items)
                {
                    // The reply isn't checked for null here. A null reply throws and skips the
                    // remaining songs and the playlist itself.
                    HttpResponseMessage httpMessage = DataLogic.DeleteSong(item.UPDetail_ExternalID);

                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            clsStaticFunctions.db.con.Delete<PlayListItems>(item.UPDetail_LocalID);
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                        case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }
                }



                // The playlist delete is sent even when some song deletes were refused. Only the
                // local playlist row depends on this reply.
                HttpResponseMessage HttpMessage = DataLogic.DeletePlaylist(PlayList.UserPlaylistExternalID);
                switch (HttpMessage.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        clsStaticFunctions.db.con.Delete<PlayLists>(iPlaylistLocalID);
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        { }
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        { }
                        break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                        { }
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        { }
                        break;
                }



            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "DeletePlayList", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Returns true when no other playlist of the current user has exactly this name, and false
        /// when the name is taken or the query fails. The row with iPlayListID is excluded, so
        /// keeping a playlist's own name passes. Example: renaming local ID 3 to a name that only
        /// row 3 has returns true.
        /// </summary>
        public bool CheckPlayListNameExist(int iPlayListID, string strPlayListName)
        {
            try
            {
                var playList = from PlayLists in clsStaticFunctions.db.con.Table<PlayLists>()
                               where PlayLists.UserPlaylist_Name == strPlayListName && PlayLists.UserPlaylistLocalID != iPlayListID && PlayLists.UserExternalID == clsUserMetaData.iServerUserID
                               select PlayLists;

                if (playList.Count() != 0)
                {
                    return false;
                }

                return true;


            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "CheckPlayListNameExist", e.Message + "---" + e.InnerException);

                return false;

            }
        }

        #endregion

        #region PlayListItems Methods
        /// <summary>
        /// Compares the argument with each item's UserPlaylistExternaID, the playlist's server ID,
        /// and returns how many match, or 0 on failure.
        /// </summary>
        public int SelectPlayListItemsCount(int iPlayListID)
        {
            try
            {


                var playList = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                               where PlayListItems.UserPlaylistExternaID == iPlayListID

                               select PlayListItems;

                return playList.Count();
            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectPlayListItemsCount", e.Message + "---" + e.InnerException);
                return 0;

            }

        }
        /// <summary>
        /// Returns every item in the store across all playlists and users, in no set order, or null
        /// on failure.
        /// </summary>
        public List<PlayListItems> SelectAllPlayListItem()
        {
            try
            {
                List<PlayListItems> lstAllItems = new List<PlayListItems>();

                var allitems = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                               select PlayListItems;

                foreach (PlayListItems item in allitems)
                {

                    lstAllItems.Add(item);

                }

                return lstAllItems;
            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectAllPlayListItem", e.Message + "---" + e.InnerException);
                return null;

            }

        }

        /// <summary>
        /// Finds an item by its local ID. FirstOrDefault gives null quietly when none matches,
        /// while GetPlayListItemByID logs that case.
        /// </summary>
        public PlayListItems SelectPlayListItemByID(int iPlayListItemID)
        {
            try
            {
                List<PlayListItems> lstPlayLists = new List<PlayListItems>();

                PlayListItems item = clsStaticFunctions.db.con.Table<PlayListItems>().Where(PlayListItems => PlayListItems.UPDetail_LocalID == iPlayListItemID).FirstOrDefault();

                return item;

            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectPlayListItemByID", e.Message + "---" + e.InnerException);
                return null;

            }

        }

        /// <summary>
        /// Returns one playlist's items in ascending UPDetail_Order, matching the argument against
        /// the parent key UserPlaylistExternaID. Callers depend on this order; InsertHistoryItem,
        /// for example, trims by list position.
        /// </summary>
        public List<PlayListItems> SelectPlayListItems(long iPlayListID)
        {
            try
            {
                List<PlayListItems> lstPlayListItems = new List<PlayListItems>();

                var playList = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                               where PlayListItems.UserPlaylistExternaID == iPlayListID
                               orderby PlayListItems.UPDetail_Order
                               select PlayListItems;

                foreach (PlayListItems play in playList)
                {

                    lstPlayListItems.Add(play);

                }

                return lstPlayListItems;
            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectPlayListItems", e.Message + "---" + e.InnerException);
                return null;

            }

        }
        /// <summary>
        /// Finds items in any playlist whose server path is the literal "Pending", in no set order.
        /// UpdatePlayListItemServerPath and UpdatePlayListItemDownloadPath can overwrite that
        /// value.
        /// </summary>
        public List<PlayListItems> SelectPlayListItemsPending()
        {
            try
            {
                List<PlayListItems> lstPlayListItems = new List<PlayListItems>();

                var playList = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                               where PlayListItems.UPDetail_ServerPath == "Pending"

                               select PlayListItems;

                foreach (PlayListItems play in playList)
                {

                    lstPlayListItems.Add(play);

                }

                return lstPlayListItems;
            }
            catch (Exception e)
            {

                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "SelectPlayListItemsPending", e.Message + "---" + e.InnerException);
                return null;

            }

        }
        #endregion

        #region PlayListItems Action

        /// <summary>
        /// Adds a song at the top of a playlist. Existing items are first pushed down one place
        /// through server sort requests, then the song is sent to the server. The local row is
        /// written only on an OK reply with a non-zero ID. The local ID is used only to read the
        /// playlist name for the request; the item's stored parent key is the external ID.
        /// </summary>
        public void InsertPlayListItem(int PlaylistLocalID, long PlaylistExternalID, string UPDetail_SongName, string UPDetail_LocalPath, string UPDetail_ServerPath, string UPDetail_AlbumName, string UPDetail_ArtistName, Boolean UPDetail_AllowShare, String UPDetail_ImageURL)
        {
            try
            {
                // The shift runs before the add request. If the add isn't accepted, the other
                // items keep their raised orders, and no item sits at 0 until ReOrderPlayListItems
                // renumbers them.
                ShiftPlayListItemsIndex(PlaylistExternalID, false);

                PlayListItems newPlayItem = new PlayListItems();
                newPlayItem.UserPlaylistExternaID = PlaylistExternalID;
                newPlayItem.UPDetail_SongName = UPDetail_SongName;
                newPlayItem.UPDetail_AlbumName = UPDetail_AlbumName;
                newPlayItem.UPDetail_ArtistName = UPDetail_ArtistName;
                newPlayItem.UPDetail_LocalPath = UPDetail_LocalPath;
                newPlayItem.UPDetail_ServerPath = UPDetail_ServerPath;
                newPlayItem.UPDetail_Order = 0;
                newPlayItem.UPDetail_AllowShare = UPDetail_AllowShare;
                newPlayItem.UPDetail_ImageURL = UPDetail_ImageURL;

                // A missing playlist makes pl null, and the next line throws into the catch block
                // after the shift has already run.
                PlayLists pl = SelectPlayListByID(PlaylistLocalID);
                SongModel s = new SongModel();
                s.PlaylistName = pl.UserPlaylist_Name;
                s.Name = newPlayItem.UPDetail_SongName;
                s.AlbumName = UPDetail_AlbumName;
                s.ArtistName = UPDetail_ArtistName;
                s.ImageUrl = newPlayItem.UPDetail_ImageURL;
                s.LocalPath = newPlayItem.UPDetail_LocalPath;
                s.ServerPath = newPlayItem.UPDetail_ServerPath;
                s.Order = newPlayItem.UPDetail_Order;
                s.AllowShare = newPlayItem.UPDetail_AllowShare;
                HttpResponseMessage httpMessage = DataLogic.AddSong(PlaylistExternalID, s);
                long id = 0;

                switch (httpMessage.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        string result = httpMessage.Content.ReadAsStringAsync().Result;
                        decimal externalID = Convert.ToDecimal(result);
                        id = Convert.ToInt64(externalID);
                        // A zero ID in an OK reply is treated as a duplicate: nothing is stored
                        // and a long toast is shown instead.
                        if (id != 0)
                        {
                            newPlayItem.UPDetail_ExternalID = id;
                            clsStaticFunctions.db.con.Insert(newPlayItem);
                        }
                        else
                        {
                            Toast.MakeText(Android.App.Application.Context, "Song already exists on this playlist", ToastLength.Long).Show();
                        }
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        { }
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        { }
                        break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                        { }
                        break;
                    case System.Net.HttpStatusCode.InternalServerError:
                        { }
                        break;
                }


            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "InsertPlayListItem", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Stores a song at order 0 with a server ID the caller already holds, sending no add
        /// request for it. The shift before it still passes isHistroy false, so each existing
        /// item's new order is sent to the server and saved locally only on OK.
        /// </summary>
        public void InsertPlayListItemInLocalDBOnly(int PlaylistLocalID, long PlaylistExternalID, string UPDetail_SongName, string UPDetail_LocalPath, string UPDetail_ServerPath, string UPDetail_AlbumName, string UPDetail_ArtistName, Boolean UPDetail_AllowShare, String UPDetail_ImageURL,long songExternalID)
        {
            try
            {
                ShiftPlayListItemsIndex(PlaylistExternalID, false);

                PlayListItems newPlayItem = new PlayListItems();
                newPlayItem.UserPlaylistExternaID = PlaylistExternalID;
                newPlayItem.UPDetail_SongName = UPDetail_SongName;
                newPlayItem.UPDetail_AlbumName = UPDetail_AlbumName;
                newPlayItem.UPDetail_ArtistName = UPDetail_ArtistName;
                newPlayItem.UPDetail_LocalPath = UPDetail_LocalPath;
                newPlayItem.UPDetail_ServerPath = UPDetail_ServerPath;
                newPlayItem.UPDetail_Order = 0;
                newPlayItem.UPDetail_AllowShare = UPDetail_AllowShare;
                newPlayItem.UPDetail_ImageURL = UPDetail_ImageURL;

                newPlayItem.UPDetail_ExternalID = songExternalID;


                clsStaticFunctions.db.con.Insert(newPlayItem);
                
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "InsertPlayListItem", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Keeps the playlist named "HISTORY" as a most-recent-first list. A song already present
        /// moves to order 0, and the rest are renumbered after it. A new song is inserted at 0
        /// after a local-only shift, then the list is trimmed. Nothing here contacts the server.
        /// </summary>
        public void InsertHistoryItem(string UPDetail_SongName, string UPDetail_LocalPath, string UPDetail_ServerPath, string UPDetail_AlbumName, string UPDetail_ArtistName, Boolean UPDetail_AllowShare, String UPDetail_ImageURL)
        {
            try
            {
                // SelectPlayListIdByName gives 0 when the name isn't found. The null check below
                // then skips all work if no playlist has that ID.
                PlayLists pl = SelectPlayListByID(SelectPlayListIdByName("HISTORY"));
                if (pl != null)
                {
                    List<PlayListItems> pli = SelectPlayListItems(pl.UserPlaylistExternalID);
                    PlayListItems selected = null;
                    bool exists = false;
                    // A stored item matches when its server path equals the new one; when that
                    // path is empty, the local paths must also be equal. Only the first match is
                    // taken, and it is removed from the list so the renumbering below covers only
                    // the others.
                    for (int i = 0; i < pli.Count; ++i)
                        if (UPDetail_ServerPath == pli[i].UPDetail_ServerPath && (UPDetail_ServerPath != "" || UPDetail_LocalPath == pli[i].UPDetail_LocalPath))
                        {
                            selected = pli[i];
                            exists = true;
                            pli.Remove(selected);
                            break;
                        }
                    if (exists)
                    {
                        // Every item's order is rewritten, even for items that didn't move.
                        // Example: A 0, B 1, C 2 with C played again give C 0, A 1, B 2.
                        selected.UPDetail_Order = 0;
                        clsStaticFunctions.db.con.Update(selected);
                        for (int i = 0; i < pli.Count; ++i)
                        {
                            pli[i].UPDetail_Order = i + 1;
                            clsStaticFunctions.db.con.Update(pli[i]);
                        }
                    }
                    else
                    {
                        // Passing true makes the shift update local rows only, with no sort
                        // requests.
                        ShiftPlayListItemsIndex(pl.UserPlaylistExternalID, true);
                        PlayListItems history = new PlayListItems();
                        history.UserPlaylistExternaID = pl.UserPlaylistExternalID;
                        history.UPDetail_SongName = UPDetail_SongName;
                        history.UPDetail_AlbumName = UPDetail_AlbumName;
                        history.UPDetail_ArtistName = UPDetail_ArtistName;
                        history.UPDetail_LocalPath = UPDetail_LocalPath;
                        history.UPDetail_ServerPath = UPDetail_ServerPath;
                        history.UPDetail_Order = 0;
                        history.UPDetail_AllowShare = UPDetail_AllowShare;
                        history.UPDetail_ImageURL = UPDetail_ImageURL;
                        clsStaticFunctions.db.con.Insert(history);
                        // Read again in order, so index 10 is the eleventh item, the one with the
                        // highest order. Example: ten items at 0 to 9 become 1 to 10, the new one
                        // takes 0, and the item now at 10 is deleted, leaving ten. Only one item
                        // goes per call, so a list already longer than eleven isn't cut back to
                        // ten.
                        List<PlayListItems> his = SelectPlayListItems(pl.UserPlaylistExternalID);
                        if (his.Count > 10)
                            clsStaticFunctions.db.con.Delete<PlayListItems>(his[10].UPDetail_LocalID);
                    }
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "InsertHistoryItem", e.Message + "---" + e.InnerException);
            }
        }


        /// <summary>
        /// Applies the same move-to-top logic to the playlist named "SONG ID", matching on server
        /// path alone, with no size limit. A song already present is renumbered locally only. A new
        /// one goes through InsertPlayListItem, which adds it on the server with an empty local
        /// path and sharing allowed.
        /// </summary>
        public void InsertSongIDItem(string UPDetail_SongName, string UPDetail_LocalPath, string UPDetail_ServerPath, string UPDetail_AlbumName, string UPDetail_ArtistName, Boolean UPDetail_AllowShare, String UPDetail_ImageURL)
        {

            try
            {
                PlayLists pl = SelectPlayListByID(SelectPlayListIdByName("SONG ID"));
                if (pl != null)
                {
                    List<PlayListItems> pli = SelectPlayListItems(pl.UserPlaylistExternalID);
                    PlayListItems selected = null;
                    bool exists = false;
                    for (int i = 0; i < pli.Count; ++i)
                        if (UPDetail_ServerPath == pli[i].UPDetail_ServerPath)
                        {
                            selected = pli[i];
                            exists = true;
                            pli.Remove(selected);
                            break;
                        }
                    if (exists)
                    {
                        selected.UPDetail_Order = 0;
                        clsStaticFunctions.db.con.Update(selected);
                        for (int i = 0; i < pli.Count; ++i)
                        {
                            pli[i].UPDetail_Order = i + 1;
                            clsStaticFunctions.db.con.Update(pli[i]);
                        }


                    }
                    else
                    {
                        // Goes through clsStaticFunctions.db._PlayListDB rather than this
                        // instance. The class has no fields, so either instance runs the same
                        // code.
                        clsStaticFunctions.db._PlayListDB.InsertPlayListItem(pl.UserPlaylistLocalID, pl.UserPlaylistExternalID, UPDetail_SongName, "", UPDetail_ServerPath, UPDetail_AlbumName, UPDetail_ArtistName, true, UPDetail_ImageURL);
                    }
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "InsertSongIDItem", e.Message + "---" + e.InnerException);
            }


        }


        /// <summary>
        /// Adds one to the order of every item whose parent key equals the argument, walking in
        /// ascending order, so 0, 1, 2 become 1, 2, 3 and order 0 is free. With isHistroy true,
        /// rows are updated locally. Otherwise each new order goes to the server first, and the
        /// local row is saved only on OK. There's no try/catch, so failures, including a null
        /// reply, reach the caller's handler.
        /// </summary>
        public void ShiftPlayListItemsIndex(long Fk_Users_UsersPlaylists, bool isHistroy)
        {
            List<PlayListItems> lstPlayListItems = new List<PlayListItems>();

            var playList = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                           where PlayListItems.UserPlaylistExternaID == Fk_Users_UsersPlaylists
                           orderby PlayListItems.UPDetail_Order
                           select PlayListItems;

            foreach (PlayListItems play in playList)
            {

                // The increment changes only the loaded object. When the server reply isn't OK, it
                // is never saved, and that item keeps its old order.
                play.UPDetail_Order++;
                if (isHistroy)
                {
                    clsStaticFunctions.db.con.Update(play);
                }
                else
                {
                    HttpResponseMessage httpMessage = DataLogic.SortPlaylistDetails(play.UPDetail_ExternalID, play.UPDetail_Order);

                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            clsStaticFunctions.db.con.Update(play);
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }
                }

            }


        }

        /// <summary>
        /// The caller sets the new name on Item beforehand. The name is sent to the server, and the
        /// whole item is saved locally only on OK, so any other edits on Item are saved or dropped
        /// along with it.
        /// </summary>
        public void RenamePlayListItem(PlayListItems Item)
        {
            try
            {
                HttpResponseMessage httpMessage = DataLogic.RenamePlaylistDetails(Item.UPDetail_ExternalID, Item.UPDetail_SongName);

                if (httpMessage != null)
                {
                    switch (httpMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK:
                            clsStaticFunctions.db.con.Update(Item);
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                            { }
                            break;
                        case System.Net.HttpStatusCode.NotFound:
                            { }
                            break;

                    case System.Net.HttpStatusCode.UpgradeRequired:
                            { }
                            break;
                        case System.Net.HttpStatusCode.InternalServerError:
                            { }
                            break;
                    }
                }




            }

            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "UpdatePlayListItem", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Saves the item to the local store with no server request. Callers that need the server
        /// in step pair it with SortExternalSong, as the reordering methods do.
        /// </summary>
        public void UpdatePlayListItem(PlayListItems Item)
        {
            try
            {

                clsStaticFunctions.db.con.Update(Item);
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "UpdatePlayListItem", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Sends the item's current order to the server and ignores the reply in every case; the
        /// local row isn't touched. A null reply throws into the catch and is logged.
        /// </summary>
        public void SortExternalSong(PlayListItems Item)
        {
            try
            {
                HttpResponseMessage httpMessage = DataLogic.SortPlaylistDetails(Item.UPDetail_ExternalID, Item.UPDetail_Order);

                switch (httpMessage.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        break;
                    case System.Net.HttpStatusCode.Unauthorized:
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        break;
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "SortExternalSong", e.Message + "---" + e.InnerException);
            }
        }

        /// <summary>
        /// Single throws when no item, or more than one, has this local ID. Both cases are logged
        /// and give null, so a missing item also leaves an error record.
        /// </summary>
        public PlayListItems GetPlayListItemByID(int iPlayListItemID)
        {
            try
            {
                var playList = from PlayListItems in clsStaticFunctions.db.con.Table<PlayListItems>()
                               where PlayListItems.UPDetail_LocalID == iPlayListItemID
                               select PlayListItems;

                return playList.Single();
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "GetPlayListItemByID", e.Message + "---" + e.InnerException);
                return null;

            }

        }

        /// <summary>
        /// Deletes the song on the server by its external ID, and removes the local row only on OK.
        /// A missing local item means no request is sent at all.
        /// </summary>
        public void DeletePlayListItem(int iPlayListItemID)
        {
            try
            {
                PlayListItems Item = GetPlayListItemByID(iPlayListItemID);
                if (Item != null)
                {
                    HttpResponseMessage httpMessage = DataLogic.DeleteSong(Item.UPDetail_ExternalID);

                    if (httpMessage != null)
                    {
                        switch (httpMessage.StatusCode)
                        {
                            case System.Net.HttpStatusCode.OK:
                                clsStaticFunctions.db.con.Delete<PlayListItems>(iPlayListItemID);
                                break;
                            case System.Net.HttpStatusCode.Unauthorized:
                                { }
                                break;
                            case System.Net.HttpStatusCode.NotFound:
                                { }
                                break;

                            case System.Net.HttpStatusCode.UpgradeRequired:
                                { }
                                break;
                            case System.Net.HttpStatusCode.InternalServerError:
                                { }
                                break;
                        }
                    }



                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "DeletePlayListItem", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Removes the local row with no server request, matching InsertHistoryItem, which never
        /// sends history items to the server. The lookup first only filters out missing IDs, and
        /// those are logged by GetPlayListItemByID.
        /// </summary>
        public void DeletePlayListHistoryItem(int iPlayListItemID)
        {
            try
            {
                PlayListItems Item = GetPlayListItemByID(iPlayListItemID);
                if (Item != null)
                {                 


                    clsStaticFunctions.db.con.Delete<PlayListItems>(iPlayListItemID);


                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "DeletePlayListHistoryItem", e.Message + "---" + e.InnerException);

            }
        }


        /// <summary>
        /// Renumbers a playlist's items 0, 1, 2 and so on in their current order, closing gaps and
        /// giving tied items distinct numbers; for example, 0, 2, 5 becomes 0, 1, 2. Each row is
        /// saved locally and then sent to the server, whose reply is ignored, so the local store
        /// keeps the new numbers whatever the server answers.
        /// </summary>
        public void ReOrderPlayListItems(long iPlayListID)
        {

            try
            {
                var playListItems = from PlayListItem in clsStaticFunctions.db.con.Table<PlayListItems>()
                                    where PlayListItem.UserPlaylistExternaID == iPlayListID
                                    orderby PlayListItem.UPDetail_Order
                                    select PlayListItem;

                int iOrder = 0;

                foreach (PlayListItems item in playListItems)
                {
                    item.UPDetail_Order = iOrder++;
                    UpdatePlayListItem(item);
                    SortExternalSong(item);
                }

            }
             catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "ReOrderPlayListItems", e.Message + "---" + e.InnerException);


            }
        }

        /// <summary>
        /// Moves one item to a drop position within its playlist, saving each changed order locally
        /// and sending it to the server. The playlist is renumbered first so orders run 0 to n-1
        /// without gaps, which the arithmetic below relies on. iNewIndex is a position in the list
        /// that still contains the item.
        /// </summary>
        public void ChangePlayListItemIndex(int iPlayListItemID, int iNewIndex)
        {
            try
            {
                string msg = iPlayListItemID.ToString();
                // The item is loaded once for its playlist key and again after the renumbering,
                // because the renumbering can change its stored order.
                ReOrderPlayListItems(clsStaticFunctions.db.con.Get<PlayListItems>(iPlayListItemID).UserPlaylistExternaID);
                PlayListItems selectedItem = clsStaticFunctions.db.con.Get<PlayListItems>(iPlayListItemID);
                long iPlayListID = selectedItem.UserPlaylistExternaID;

                int iOriginalIndex = selectedItem.UPDetail_Order;

                // Moving up: the item takes iNewIndex, and every other item from there onward is
                // numbered one after another. Example: A 0, B 1, C 2, D 3 with D moved to 1 give D
                // 1, B 2, C 3, while A keeps 0.
                if (iNewIndex < iOriginalIndex)
                {
                    selectedItem.UPDetail_Order = iNewIndex;
                    UpdatePlayListItem(selectedItem);
                    SortExternalSong(selectedItem);
                    var Items = from PlayListItem in clsStaticFunctions.db.con.Table<PlayListItems>()
                                where PlayListItem.UserPlaylistExternaID == iPlayListID && PlayListItem.UPDetail_Order >= iNewIndex && PlayListItem.UPDetail_LocalID != iPlayListItemID
                                orderby PlayListItem.UPDetail_Order
                                select PlayListItem;
                    foreach (PlayListItems item in Items)
                    {
                        item.UPDetail_Order = ++iNewIndex;
                        UpdatePlayListItem(item);
                        SortExternalSong(item);
                    }


                }
                else if (iNewIndex > iOriginalIndex)
                {
                    // Moving down: the item takes iNewIndex minus one, and the others at or below
                    // that are numbered downward from there. Example: A 0, B 1, C 2, D 3 with A
                    // moved to 3 give A 2, C 1, B 0, while D keeps 3. Equal indexes change nothing
                    // beyond the first renumbering.
                    selectedItem.UPDetail_Order = --iNewIndex;
                    UpdatePlayListItem(selectedItem);
                    SortExternalSong(selectedItem);
                    var Items = from PlayListItem in clsStaticFunctions.db.con.Table<PlayListItems>()
                                where PlayListItem.UserPlaylistExternaID == iPlayListID && PlayListItem.UPDetail_Order <= iNewIndex && PlayListItem.UPDetail_LocalID != iPlayListItemID
                                orderby PlayListItem.UPDetail_Order descending
                                select PlayListItem;
                    foreach (PlayListItems item in Items)
                    {
                        item.UPDetail_Order = --iNewIndex;
                        UpdatePlayListItem(item);
                        SortExternalSong(item);
                    }

                }
            }
             catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "ChangePlayListItemIndex", e.Message + "---" + e.InnerException);


            }
        }


        /// <summary>
        /// Moves an item to another playlist. It adds a copy on the server, deletes the old server
        /// entry, and only then saves the local row with its new parent, order and server ID. The
        /// old playlist is then renumbered to close the gap. If the add is refused, nothing
        /// changes. If the delete is refused, the server holds the song in both playlists while the
        /// local row stays in the old one.
        /// </summary>
        public void MoveItem(long iNewPlayListExternalID, int iPlayListItemID)
        {

            try
            {



                PlayListItems playItem = clsStaticFunctions.db.con.Get<PlayListItems>(iPlayListItemID);
                // The old parent key is taken before the object is changed, because the
                // renumbering at the end needs it.
                int oldExternalPlaylistId = (int)playItem.UserPlaylistExternaID;

                var playListItemsOrder = from PlayListItem in clsStaticFunctions.db.con.Table<PlayListItems>()
                                         where PlayListItem.UserPlaylistExternaID == iNewPlayListExternalID
                                         orderby PlayListItem.UPDetail_Order descending
                                         select PlayListItem;

                int OrderNum;
                // The item goes after the target's last item: its highest order plus one, or 0
                // when the target is empty. Example: target orders 0 to 4 give 5.
                if (playListItemsOrder.Count() == 0)
                {
                    OrderNum = 0;
                }
                else
                {
                    OrderNum = playListItemsOrder.First().UPDetail_Order + 1;
                }

                SongModel s = new SongModel();
                s.PlaylistName = "";
                s.Name = playItem.UPDetail_SongName;
                s.AlbumName = playItem.UPDetail_AlbumName;
                s.ArtistName = playItem.UPDetail_ArtistName;
                s.ImageUrl = playItem.UPDetail_ImageURL;
                s.ServerPath = playItem.UPDetail_ServerPath;
                s.LocalPath = playItem.UPDetail_LocalPath;
                s.Order = OrderNum;
                s.AllowShare = playItem.UPDetail_AllowShare;


                // These changes live only on the loaded object until UpdatePlayListItem saves
                // them, after both replies are OK.
                playItem.UPDetail_Order = OrderNum;

                playItem.UserPlaylistExternaID = iNewPlayListExternalID;
                // The target is identified only by its server ID; the SongModel carries an empty
                // playlist name.
                HttpResponseMessage httpMessage = DataLogic.AddSong(iNewPlayListExternalID, s);
                long id = 0;

                switch (httpMessage.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        string result = httpMessage.Content.ReadAsStringAsync().Result;
                        decimal externalID = Convert.ToDecimal(result);
                        id = Convert.ToInt64(externalID);
                        // A zero ID means the server treated the song as already in the target. A
                        // toast is shown and nothing else changes.
                        if (id != 0)
                        {
                            PlayLists playlist = SelectPlayListByID(oldExternalPlaylistId);
                            HttpResponseMessage httpMessage2 =
                            DataLogic.DeleteSong(playItem.UPDetail_ExternalID);
                            switch (httpMessage2.StatusCode)
                            {
                                case System.Net.HttpStatusCode.OK:
                                    {
                                        playItem.UPDetail_ExternalID = id;
                                        UpdatePlayListItem(playItem);
                                        // Renumbers the items left in the old playlist, saving
                                        // each locally and sending each order to the server.
                                        ReOrderPlayListItems(oldExternalPlaylistId);
                                    }
                                    break;
                                case HttpStatusCode.Unauthorized:
                                    break;

                                case HttpStatusCode.InternalServerError:

                                    break;
                                case System.Net.HttpStatusCode.UpgradeRequired:
                                case System.Net.HttpStatusCode.NotFound:
                                    break;

                            }


                        }
                        else
                        {
                            Toast.MakeText(Android.App.Application.Context, "Song already exists on this playlist", ToastLength.Long).Show();
                        }

                        break;
                    case HttpStatusCode.Unauthorized:
                        break;

                    case HttpStatusCode.InternalServerError:
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        break;
                    case System.Net.HttpStatusCode.UpgradeRequired:
                        break;
                }

            }
                        catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "MoveItem", e.Message + "---" + e.InnerException);


            }
        }

        /// <summary>
        /// Adds a copy of the item to another playlist through InsertPlayListItem. The copy lands
        /// at order 0 of the target after the target's items are pushed down, and it gets a new
        /// server ID. The source row isn't saved here, so it stays as stored.
        /// </summary>
        public void CopyItem(int iNewPlayListLocalID, long iNewPlayListExternalID, int iPlayListItemID)
        {
            try
            {
                PlayListItems playItem = clsStaticFunctions.db.con.Get<PlayListItems>(iPlayListItemID);
                playItem.UPDetail_Order = GetMaxPlayListItemsIndex(iNewPlayListLocalID) + 1;

                InsertPlayListItem(iNewPlayListLocalID, iNewPlayListExternalID, playItem.UPDetail_SongName, playItem.UPDetail_LocalPath, playItem.UPDetail_ServerPath, playItem.UPDetail_AlbumName, playItem.UPDetail_ArtistName, playItem.UPDetail_AllowShare, playItem.UPDetail_ImageURL);
            }

            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "CopyItem", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Returns the highest UPDetail_Order among items whose parent key equals the argument, or
        /// -1 when there are none, so adding one gives the next free slot, 0 for an empty playlist.
        /// On failure it returns 0, which would make the next slot 1.
        /// </summary>
        public int GetMaxPlayListItemsIndex(int iPlayListID)
        {
            try
            {
                var item = clsStaticFunctions.db.con.Table<PlayListItems>().OrderByDescending(PlayListItems => PlayListItems.UPDetail_Order).Where(PlayListItems => PlayListItems.UserPlaylistExternaID == iPlayListID);
                if (item.Count() == 0)
                {
                    return -1;

                }
                return item.First().UPDetail_Order;
            }
            catch (Exception e)
            {
                Insights.Report(e);

                DataLogic.InsertError("PlayListDB", "GetMaxPlayListItemsIndex", e.Message + "---" + e.InnerException);
                return 0;
            }
        }

        /// <summary>
        /// Sets the local path of one item, found by local ID, in the local store only.
        /// </summary>
        public void UpdatePlayListItemLocalPathOnLocal(int iPlayListItemID, string strPath)
        {
            try
            {
                PlayListItems item = clsStaticFunctions.db.con.Get<PlayListItems>(iPlayListItemID);
                item.UPDetail_LocalPath = strPath;
                clsStaticFunctions.db.con.Update(item);
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "UpdatePlayListItemLocalPathOnLocal", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Finds the first item with this server ID and sets its server path locally. No request is
        /// sent, and an unknown ID does nothing.
        /// </summary>
        public void UpdatePlayListItemServerPath(long UPDetail_ID, string strPath)
        {
            try
            {
                PlayListItems item = clsStaticFunctions.db.con.Table<PlayListItems>().Where(PlayListItems => PlayListItems.UPDetail_ExternalID == UPDetail_ID).FirstOrDefault();
                if (item != null)
                {
                    item.UPDetail_ServerPath = strPath;
                    clsStaticFunctions.db.con.Update(item);
                }
            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "UpdatePlayListItemServerPath", e.Message + "---" + e.InnerException);

            }
        }

        /// <summary>
        /// Sets both paths of the item with this server ID in a single update, local store only. An
        /// unknown ID does nothing.
        /// </summary>
        public void UpdatePlayListItemDownloadPath(long UPDetail_ID, string strPath, string strLocalPath)
        {
            try
            {

                PlayListItems item = clsStaticFunctions.db.con.Table<PlayListItems>().Where(PlayListItems => PlayListItems.UPDetail_ExternalID == UPDetail_ID).FirstOrDefault();
                if (item != null)
                {
                    item.UPDetail_ServerPath = strPath;
                    item.UPDetail_LocalPath = strLocalPath;
                    clsStaticFunctions.db.con.Update(item);
                }

            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "UpdatePlayListItemDownloadPath", e.Message + "---" + e.InnerException);

            }
        }




        /// <summary>
        /// Returns true when no other item has exactly this song name, searching every playlist of
        /// every user in the store, not just the item's own. It returns false when the name is used
        /// elsewhere or the query fails.
        /// </summary>
        public bool CheckPlayLisItemtNameExist(int iPlayListItemID, string strPlayListItemName)
        {
            try
            {
                var item = clsStaticFunctions.db.con.Table<PlayListItems>().Where(PlayListItems => PlayListItems.UPDetail_SongName == strPlayListItemName && PlayListItems.UPDetail_LocalID != iPlayListItemID);

                if (item.Count() != 0)
                {
                    return false;
                }

                return true;

            }
            catch (Exception e)
            {
                Insights.Report(e);
                DataLogic.InsertError("PlayListDB", "CheckPlayLisItemtNameExist", e.Message + "---" + e.InnerException);

                return false;

            }

        }
        #endregion
    }
}
