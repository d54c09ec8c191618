// Stands in for libraries the app imports but never calls (Await.Social, Google.YouTube, Facebook SDK for .NET, Novoda ImageLoader): their namespaces only.
namespace Await.Social.Youtube.Services { internal static class ImportedOnly { } }
namespace Await.Social.Youtube.Models.Request.Channel { internal static class ImportedOnly { } }
namespace Google.YouTube.Player { internal static class ImportedOnly { } }
namespace Facebook.Model { internal static class ImportedOnly { } }
namespace Com.Novoda.Imageloader.Core { internal static class ImportedOnly { } }
