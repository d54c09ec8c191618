// Stands in for Android.Views LayoutInflater, Window, WindowManager, Display and menus (Mono.Android).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using AndroidStub;

namespace Android.Views
{
    // Builds views from the app's layout XML (Resources/layout/NAME.xml beside the app assembly).
    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>
        /// Inflation is handed to the stub's Inflater, menus are plain lists of items, and the
        /// window and display only hold flags and the device's screen size.
        /// </summary>
        internal LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }
        public void Inflate(int menuRes, IMenu menu) => Inflater.InflateMenu(menuRes, (Menu)menu);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        IMenuItem SetVisible(bool visible);
    }

    // The menus behind IMenu / IMenuItem.
    internal class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, GroupId = groupId, Order = order, Title = title };
            Items.Add(item);
            return item;
        }
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => Items.Count;
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem, Java.Lang.ICharSequence
    {
        public int ItemId { get; set; }
        public int GroupId { get; set; }
        public int Order { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public override string ToString() => Title;
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public void SetSoftInputMode(SoftInput mode) { Attributes.SoftInputMode = mode; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask); }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024
    }

    [Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 3,
        AdjustResize = 16, AdjustPan = 32
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public int Width => Device.ScreenWidth;
        public int Height => Device.ScreenHeight;
        public void GetSize(Point outSize) { outSize.X = Width; outSize.Y = Height; }
        /// <summary>
        /// Same as GetSize in this stub; on Android the real size also counts system decorations
        /// such as the navigation bar.
        /// </summary>
        public void GetRealSize(Point outSize) => GetSize(outSize);
    }
}
