// Stands in for the Tether Web API's database: users, tokens, playlists, songs, tickets, posts (JSON file), plus the seed catalogue.
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TetherApi;

public class User
{
    public int Id;
    public string Email, Password, SocialId, Name, Gender, Photo;
    public DateTime? BirthDate;
    public int RegisterType;
}

public class Playlist { public long Id; public int UserId; public string Name; public bool UserCreated; }

public class Song
{
    public long Id, PlaylistId;
    public string Name, AlbumName, ArtistName, ImageUrl, LocalPath, ServerPath;
    public int Order, ContentId;
    public bool AllowShare;
}

public class Ticket
{
    public int Id, UserId, CategoryId, Status;
    public string Subject, AppVersion, Email, UserIp;
    public DateTime Created;
}

public class TicketDetail { public int Id, TicketId, Status; public string Sender, Body; public DateTime Inserted; }

public class State
{
    public int LastId;
    public List<User> Users = new();
    public Dictionary<string, int> Tokens = new();
    public List<Playlist> Playlists = new();
    public List<Song> Songs = new();
    public List<Ticket> Tickets = new();
    public List<TicketDetail> TicketDetails = new();
    public List<JToken> Tracking = new();
    public List<JToken> Errors = new();
}

// Seed data (seed.json): one node shape serves channels, charts, archives, events and their contents, categories.
public class CatalogueSong { public int Id; public string Title, Artist, Album, VideoId, Preview, TitleAr, ArtistAr, Cover; } // no VideoId: a preview stream only
public class YouTubePlaylist { public string Id, Title, Cover; public List<int> Songs = new(); }
public class Node
{
    public int Id, Main;
    public int? Parent;
    public string Name, Artist, Image, Table;
    public bool ShowForUnsubscribe;
    public List<int> Songs = new();
    public List<Node> Contents = new();
}

public class Seed
{
    public List<CatalogueSong> Songs;
    public List<YouTubePlaylist> YouTubePlaylists;
    public List<Node> Channels, Charts, ArchiveMain, ArchiveSub, Events, TicketCategories;

    public static Seed Load()
    {
        using var s = typeof(Seed).Assembly.GetManifestResourceStream("seed.json");
        return JsonConvert.DeserializeObject<Seed>(new StreamReader(s).ReadToEnd());
    }

    public IEnumerable<CatalogueSong> SongsOf(Node n) => n.Songs.Select(id => Songs.First(x => x.Id == id));

    // Every word of the query (ignoring "official" and "video") occurs, case-insensitively, in the text.
    public static bool Matches(string query, string text)
    {
        text = text.ToLowerInvariant();
        return Regex.Split((query ?? "").ToLowerInvariant(), @"[^\p{L}\p{N}]+")
            .Where(w => w != "" && w != "official" && w != "video").All(text.Contains);
    }
}

public class Store
{
    public State St = new();
    public readonly Seed Seed = Seed.Load();
    readonly string file;

    public Store(string stateFile)
    {
        file = stateFile;
        if (file != null && File.Exists(file)) St = JsonConvert.DeserializeObject<State>(File.ReadAllText(file));
    }

    public void Save()
    {
        if (file == null) return;
        File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(St, Formatting.Indented));
        File.Move(file + ".tmp", file, true);
    }

    public int NextId() => ++St.LastId;

    public User FindUser(string email) => St.Users.Find(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    public User AddUser(User u)
    {
        u.Id = NextId();
        St.Users.Add(u);
        foreach (var name in new[] { "HISTORY", "SONG ID", "PURCHASED", "MY LIBRARY" })
            St.Playlists.Add(new Playlist { Id = NextId(), UserId = u.Id, Name = name, UserCreated = false });
        return u;
    }

    // The user of the bearer token, or null when the token is missing, unknown or belongs to another user id.
    public User UserOf(HttpRequest r, string uid = null)
    {
        var h = r.Headers.Authorization.ToString();
        var token = h.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..].Trim() : "";
        if (!St.Tokens.TryGetValue(token, out var id)) return null;
        if (uid != null && uid != id.ToString()) return null;
        return St.Users.Find(u => u.Id == id);
    }

    public Playlist PlaylistOf(User u, long id) => St.Playlists.Find(p => p.Id == id && p.UserId == u.Id);

    public Song SongOf(User u, long id)
    {
        var s = St.Songs.Find(x => x.Id == id);
        return s != null && PlaylistOf(u, s.PlaylistId) != null ? s : null;
    }

    public Ticket TicketOf(User u, int id) => St.Tickets.Find(t => t.Id == id && t.UserId == u.Id);
}
