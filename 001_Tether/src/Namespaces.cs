//Namespaces the app's files import but take nothing from; each needs one type to exist.
namespace me.lanrovia.tether.AboutUs { internal static class NamespaceHolder { } }
namespace me.lanrovia.tether.DB.DataAccess { internal static class NamespaceHolder { } }
namespace me.lanrovia.tether.LyricPlanner { internal static class NamespaceHolder { } }
