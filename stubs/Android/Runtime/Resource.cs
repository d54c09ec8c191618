// Stands in for Android.Resource (Mono.Android): the framework's resource ids the app and its layouts name.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int ActionBarSize = 16843499;
            public const int SelectableItemBackground = 16843534;
            public const int TextColorPrimary = 16842806;
        }

        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Empty = 16908292;
            public const int Home = 16908332;
            public const int List = 16908298;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int Title = 16908310;
            public const int Icon = 16908294;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SimpleListItemSingleChoice = 17367055;
        }

        public sealed class Style
        {
            public const int ThemeTranslucentNoTitleBar = 16973840;
            public const int ThemeNoTitleBar = 16973830;
            public const int ThemeHoloLightDialog = 16973939;
            public const int ThemeDeviceDefaultLightDialog = 16974130;
        }

        public sealed class Drawable
        {
            public const int IcDialogAlert = 17301543;
            public const int IcMenuShare = 17301586;
            public const int ScreenBackgroundDarkTransparent = 17301673;
        }

        public sealed class Color
        {
            public const int Transparent = 17170445;
            public const int White = 17170443;
            public const int Black = 17170444;
        }

        // "@android:id/text1" and the like in layout XML.
        internal static int Framework(string kind, string name)
        {
            var nested = typeof(Resource).GetNestedType(char.ToUpperInvariant(kind[0]) + kind.Substring(1));
            if (nested == null) return 0;
            string wanted = name.Replace("_", "");
            foreach (var f in nested.GetFields())
                if (string.Equals(f.Name, wanted, System.StringComparison.OrdinalIgnoreCase)) return (int)f.GetValue(null);
            return 0;
        }
        internal static bool IsFrameworkLayout(int id) => id >= 17367040 && id < 17367100;
    }
}
