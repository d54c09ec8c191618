/*
 * FrameLayout that shows or hides its first child as a flyout menu through the AnimatedOpened
 * property. Setting the property stores the flag, switches the menu between Visible and Gone, and
 * makes each listed item clickable only while the flag is true. OnFinishInflate sets the property
 * to false, so an inflated layout starts closed.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace me.lanrovia.tether.FlyoutMenu
{
    //Holds the flyout menu (first child) and the screen's content (second child). The menu shows only while opened.
    public class FlyOutContainer : FrameLayout
    {
        //The menu items ManageFlyoutMenu makes unclickable while the menu is closed.
        static readonly int[] iMenuItemIDs =
        {
            Resource.Id.img_flyout_profile_pic, Resource.Id.txtName, Resource.Id.flyout_home, Resource.Id.flyout_songID,
            Resource.Id.flyout_charts, Resource.Id.flyout_media, Resource.Id.flyout_live_archive,
            Resource.Id.flyout_musicwall, Resource.Id.flyout_setting
        };

        bool bOpened;

        public FlyOutContainer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        View Menu
        {
            // Null while the layout has no children; the setter treats that as nothing to show or
            // hide.
            get { return ChildCount > 0 ? GetChildAt(0) : null; }
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            // Must run after base.OnFinishInflate, when the children from XML are attached; any
            // earlier, Menu would still be null.
            AnimatedOpened = false;
        }

        public bool AnimatedOpened
        {
            get { return bOpened; }
            set
            {
                try
                {
                    // Stored before the null check, so the getter returns the requested state even
                    // when there is no menu to change.
                    bOpened = value;
                    View menu = Menu;
                    if (menu == null)
                    {
                        return;
                    }
                    menu.Visibility = bOpened ? ViewStates.Visible : ViewStates.Gone;
                    foreach (int id in iMenuItemIDs)
                    {
                        // An ID that is absent from the menu gives null and is skipped.
                        View item = menu.FindViewById<View>(id);
                        if (item != null)
                        {
                            item.Clickable = bOpened;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("FlyOutContainer", "AnimatedOpened", ex.Message + "---" + ex.InnerException);
                }
            }
        }
    }
}
