/*
 * Calls the app's data layer directly, with no screens: DataLogic for server requests and
 * clsStaticFunctions.db._PlayListDB for the local playlist tables. The constructor calls
 * TestServer.NewDevice before every test, because xUnit builds a new instance of the class for
 * each test. The tests cover e-mail sign-up and token login, the playlists a social sign-in
 * brings, and keeping local playlists and songs in step with the server through create, rename,
 * insert, move, delete, copy and map. AssertInStep compares one playlist's song names, external
 * ids and orders on both sides.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using me.lanrovia;
using me.lanrovia.tether;
using me.lanrovia.tether.DB.Tables;
using Xunit;

namespace Tether.Tests
{
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            TestServer.NewDevice();
        }

        [Fact]
        public void EmailSignUpThenTokenLogin()
        {
            string email = TestServer.NewEmail();
            // Registering answers OK. Logging in with the same password must return a non-empty
            // access token and a positive user id, which TestServer.Read parses from the response.
            Assert.Equal(HttpStatusCode.OK, DataLogic.Register(email, "Secret#123").StatusCode);

            TokenModel token = TestServer.Read<TokenModel>(DataLogic.Login(email, "Secret#123"));
            Assert.False(string.IsNullOrEmpty(token.access_token));
            Assert.True(token.userId > 0);

            // A wrong password answers 400 with a non-empty error_description in its JSON body.
            var wrong = DataLogic.Login(email, "not it");
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            var error = JObject.Parse(wrong.Content.ReadAsStringAsync().Result);
            Assert.False(string.IsNullOrEmpty((string)error["error_description"]));

            // Registering an e-mail that already exists is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, DataLogic.Register(email, "Secret#123").StatusCode);
        }

        [Fact]
        public void SocialSignUpThenLoginAndSystemPlaylists()
        {
            TestServer.SignInSocial();
            // mapPlayList brings the server's playlists into the local tables that the selects
            // below read.
            clsStaticFunctions.db._PlayListDB.mapPlayList();

            List<PlayLists> local = clsStaticFunctions.db._PlayListDB.SelectPlayLists();
            // Names are sorted before the comparison, so the check does not depend on the order in
            // which the four system playlists are stored. None of them is user-created, so the
            // user-created select must be empty.
            Assert.Equal(new[] { "HISTORY", "MY LIBRARY", "PURCHASED", "SONG ID" }, local.Select(p => p.UserPlaylist_Name).OrderBy(n => n).ToArray());
            Assert.All(local, p => Assert.False(p.UserPlaylist_UserCreated));
            Assert.Empty(clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated());
        }

        [Fact]
        public void PlaylistAndSongsStayInStepWithServer()
        {
            TestServer.SignInSocial();
            var playLists = clsStaticFunctions.db._PlayListDB;
            playLists.mapPlayList();

            // InsertPlayList also creates the playlist on the server, so its external id must be
            // positive.
            playLists.InsertPlayList("Road");
            PlayLists road = playLists.SelectPlayListsUserCreated().Single();
            Assert.True(road.UserPlaylistExternalID > 0);
            // A rename must reach both the server's list and the local row.
            playLists.RenamePlayList(road.UserPlaylistLocalID, "Road Trip");
            var server = TestServer.Read<List<TetherWebAPI_SelectUserPlaylist_Result>>(DataLogic.SelectUserPlaylist());
            Assert.Equal("Road Trip", server.Single(p => p.UserPlaylist_ID == road.UserPlaylistExternalID).UserPlaylist_Name);
            Assert.Equal("Road Trip", playLists.SelectPlayListByID(road.UserPlaylistLocalID).UserPlaylist_Name);

            // The third insert repeats the second's URL. AssertInStep expects only Second then
            // First, so a new song goes to the top and a repeated URL is not added again.
            playLists.InsertPlayListItem(road.UserPlaylistLocalID, road.UserPlaylistExternalID, "First", "", "https://www.youtube.com/watch?v=aaa", "Album", "Artist", true, "img");
            playLists.InsertPlayListItem(road.UserPlaylistLocalID, road.UserPlaylistExternalID, "Second", "", "https://www.youtube.com/watch?v=bbb", "Album", "Artist", true, "img");
            playLists.InsertPlayListItem(road.UserPlaylistLocalID, road.UserPlaylistExternalID, "Second again", "", "https://www.youtube.com/watch?v=bbb", "Album", "Artist", true, "img");
            AssertInStep(road.UserPlaylistExternalID, "Second", "First");

            playLists.InsertPlayList("Gym");
            PlayLists gym = playLists.SelectPlayListsUserCreated().Single(p => p.UserPlaylist_Name == "Gym");
            // MoveItem takes the target playlist's external id but the item's local id. Afterwards
            // Gym holds First on both sides.
            PlayListItems first = playLists.SelectPlayListItems(road.UserPlaylistExternalID).Single(i => i.UPDetail_SongName == "First");
            playLists.MoveItem(gym.UserPlaylistExternalID, first.UPDetail_LocalID);
            AssertInStep(gym.UserPlaylistExternalID, "First");

            // Road now holds only Second, and deleting it must leave both sides empty.
            PlayListItems second = playLists.SelectPlayListItems(road.UserPlaylistExternalID).Single();
            playLists.DeletePlayListItem(second.UPDetail_LocalID);
            AssertInStep(road.UserPlaylistExternalID);
        }

        [Fact]
        public void ServerSongsMapInAndARefusedCopyCopiesNothing()
        {
            TestServer.SignInSocial();
            var playLists = clsStaticFunctions.db._PlayListDB;
            playLists.mapPlayList();
            playLists.InsertPlayList("Road");
            PlayLists road = playLists.SelectPlayListsUserCreated().Single();
            playLists.InsertPlayListItem(road.UserPlaylistLocalID, road.UserPlaylistExternalID, "First", "", "https://www.youtube.com/watch?v=aaa", "Album", "Artist", true, "img");

            // another phone adds two songs: mapList takes them in after the one here, with their names and covers
            foreach (string name in new[] { "Second", "Third" })
                TestServer.Read<long>(DataLogic.AddSong(road.UserPlaylistExternalID, new SongModel { Name = name, ServerPath = "https://www.youtube.com/watch?v=" + name, LocalPath = "", ImageUrl = "img" + name }));
            // Three distinct UPDetail_Order values are required, because both sides sort by order.
            // A merge that reused an order would make the positions ambiguous.
            playLists.mapList(road.UserPlaylistLocalID);
            List<PlayListItems> items = playLists.SelectPlayListItems(road.UserPlaylistExternalID);
            Assert.Equal(new[] { "First", "Second", "Third" }, items.Select(i => i.UPDetail_SongName).ToArray());
            Assert.Equal("imgThird", items[2].UPDetail_ImageURL);
            Assert.Equal(3, items.Select(i => i.UPDetail_Order).Distinct().Count());

            // a copy whose new playlist the server refuses copies nothing, not even into the newest playlist
            playLists.InsertPlayList("Gym");
            PlayLists gym = playLists.SelectPlayListsUserCreated().Single(p => p.UserPlaylist_Name == "Gym");
            // CopyPlayList takes the source's local id and the new name. The one-space name is the
            // input this step relies on the server refusing.
            playLists.CopyPlayList(road.UserPlaylistLocalID, " ");
            Assert.Empty(playLists.SelectPlayListItems(gym.UserPlaylistExternalID));

            // the server's playlist is emptied elsewhere: the next sign-in's map empties it here too
            foreach (PlayListItems item in items) DataLogic.DeleteSong(item.UPDetail_ExternalID);
            // The songs are deleted on the server by their external ids, and mapping again must
            // remove them locally. So mapping also deletes, not only adds.
            playLists.mapPlayList();
            Assert.Empty(playLists.SelectPlayListItems(road.UserPlaylistExternalID));
        }

        /// <summary>
        /// Checks the names against the local list in its own order. It then requires the same
        /// external ids and order values on the server, after sorting the server rows by
        /// UPDetail_Order, so the local order must follow the order values. With no names given, it
        /// checks that both sides are empty.
        /// </summary>
        static void AssertInStep(long externalPlaylistId, params string[] songs)
        {
            var local = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(externalPlaylistId);
            var server = TestServer.Read<List<TetherWebAPI_SelectUserPlaylistDetails_Result>>(DataLogic.SelectUserPlaylistDetails(externalPlaylistId))
                .OrderBy(s => s.UPDetail_Order).ToList();
            Assert.Equal(songs, local.Select(i => i.UPDetail_SongName).ToArray());
            Assert.Equal(local.Select(i => i.UPDetail_ExternalID), server.Select(s => s.UPDetail_ID));
            Assert.Equal(local.Select(i => i.UPDetail_Order), server.Select(s => s.UPDetail_Order));
        }
    }
}
