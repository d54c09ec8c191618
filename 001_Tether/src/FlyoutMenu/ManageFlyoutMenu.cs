/*
 * Sets up the slide-out navigation menu held in a FlyOutContainer. Each menu row, the profile
 * picture and the name get a click listener that starts the matching activity, and the header
 * shows the signed-in user's profile name and rounded photo from the local user database.
 * ManageFlyoutMenu does all its work in its constructor, and each nested listener keeps the
 * Context passed in and calls StartActivity on it when tapped. After the listeners are attached,
 * all nine views are made non-clickable. Most failures are reported to Insights and
 * DataLogic.InsertError instead of thrown.
 */
using System;
using Android.Runtime;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;

using Android.App;
using me.lanrovia.tether.EditProfile;
using me.lanrovia.tether.Home;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;
using UniversalImageLoader.Core.Process;

using Xamarin;
using me.lanrovia.tether.Settings;
using me.lanrovia.tether.MusicWall;
using me.lanrovia.tether.SignUp;

namespace me.lanrovia.tether.FlyoutMenu
{
    /// <summary>
    /// Holds the context and menu it was built with, plus the image loader and display options used
    /// for the profile photo.
    /// </summary>
    class ManageFlyoutMenu
    {
        Context context;
        FlyOutContainer menu;

        ImageLoader imageLoader;
        DisplayImageOptions options;

        /// <summary>
        /// If either argument is null, the constructor does nothing: the fields stay null and no
        /// listeners are attached.
        /// </summary>
        public ManageFlyoutMenu(Context context, FlyOutContainer menu)
        {
            try
            {
                if (context != null && menu != null)
                {
                    this.context = context;
                    this.menu = menu;
                    // Every view is looked up inside the menu container and not the activity, so
                    // these ids must exist in the flyout layout.
                    ImageView imgFlyoutProfilePic = menu.FindViewById<ImageView>(Resource.Id.img_flyout_profile_pic);
                    TextView txtProfileName = menu.FindViewById<TextView>(Resource.Id.txtName);

                    TableRow flyoutHome = menu.FindViewById<TableRow>(Resource.Id.flyout_home);
                    TableRow flyoutSongID = menu.FindViewById<TableRow>(Resource.Id.flyout_songID);
                    TableRow flyoutCharts = menu.FindViewById<TableRow>(Resource.Id.flyout_charts);
                    TableRow flyoutMedia = menu.FindViewById<TableRow>(Resource.Id.flyout_media);
                    TableRow flyoutLiveArchive = menu.FindViewById<TableRow>(Resource.Id.flyout_live_archive);
                    TableRow flyoutMusicWall = menu.FindViewById<TableRow>(Resource.Id.flyout_musicwall);
                    TableRow flyoutSetting = menu.FindViewById<TableRow>(Resource.Id.flyout_setting);
                    
                    // Each row gets its own listener object with the same context, which is used
                    // both to build the Intent and to start the activity.
                    flyoutHome.SetOnClickListener(new HomeClick(context));
                    flyoutSongID.SetOnClickListener(new SongIdClick(context));
                    flyoutCharts.SetOnClickListener(new ChartsClick(context));
                    flyoutMedia.SetOnClickListener(new MediaClick(context));
                    flyoutLiveArchive.SetOnClickListener(new LiveArchiveClick(context));
                    flyoutMusicWall.SetOnClickListener(new MusicWallClick(context));
                    flyoutSetting.SetOnClickListener(new SettingClick(context));
                    
                    Bitmap img = BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.ic_no_profile_image_white);
                    int width = img.Width;
                    int pixelWidth = clsStaticFunctions.pxToDp(width);

                    // The shared ImageLoader instance is used, so the photo is cached through the
                    // loader's own memory and disk caches.
                    imageLoader = ImageLoader.Instance;

                    // The picture and the name share one kind of listener, so both open the
                    // profile editor.
                    imgFlyoutProfilePic.SetOnClickListener(new ProfileClick(context));
                    txtProfileName.SetOnClickListener(new ProfileClick(context));

                    // The corner radius is half of 100dp converted to pixels, so a 100dp square
                    // photo comes out as a circle. For example, if dpToPx(100) returns 300, the
                    // radius is 150.
                    options =
                        new DisplayImageOptions.Builder()
                            .CacheInMemory(true)
                            .CacheOnDisk(true)
                            .Displayer(new RoundedBitmapDisplayer((clsStaticFunctions.dpToPx(100)) / 2))
                            .Build();

                    // The header data comes from the local user database keyed by the current
                    // local user id, not from the server.
                    UserInfo objUserInfo = clsStaticFunctions.db._UserInfoDB.GetUserInfoByLocalUserID(Tether.clsUserMetaData.iLocalUserID);

                    // Only a null profile name falls back to "Edit Profile"; an empty name leaves
                    // the label blank.
                    txtProfileName.Text = objUserInfo.ProfileName == null ? "Edit Profile" : objUserInfo.ProfileName;

                    // The photo loads only when a URI is stored; otherwise the image view keeps
                    // whatever the layout gives it. All the loading and progress callbacks are
                    // empty, so the loader only needs to put the bitmap into the view.
                    if (!string.IsNullOrEmpty(objUserInfo.Photo))
                    {
                        imageLoader.DisplayImage(objUserInfo.Photo, imgFlyoutProfilePic, options,
                                        new UniversalImageLoader.Core.Listener.ImageLoadingListener(
                                            (string imageUri, View view, Bitmap loadedImage) =>
                                            {
                                            },
                                            (string imageUri, View view) =>
                                            {
                                            },
                                            (string imageUri, View view, FailReason failReason) =>
                                            {
                                            },
                                            (string imageUri, View view) =>
                                            {
                                            }

                                            ),
                                        new UniversalImageLoader.Core.Listener.ImageLoadingProgressListener(
                                            (string imageUri, View view, int current, int total) =>
                                            {
                                            }

                                        ));
                    }

                    // SetOnClickListener makes a view clickable on Android, so these lines switch
                    // that back off. The listeners stay attached but do not receive taps until
                    // Clickable is set to true again.
                    imgFlyoutProfilePic.Clickable = false;
                    txtProfileName.Clickable = false;
                    flyoutHome.Clickable = false;
                    flyoutSongID.Clickable = false;
                    flyoutCharts.Clickable = false;
                    flyoutMedia.Clickable = false;
                    flyoutLiveArchive.Clickable = false;
                    flyoutMusicWall.Clickable = false;
                    flyoutSetting.Clickable = false;
                }
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the views after that point unwired and still
                // clickable as the layout defines them.
                Insights.Report(ex);
                DataLogic.InsertError("ManageFlyoutMenu", "ManageFlyoutMenu", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Opens EditProfile with the "Type" extra set to "Normal", which is the only extra any of
        /// these listeners sends.
        /// </summary>
        class ProfileClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public ProfileClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    // The Intent is built from the stored context, and the same context starts the
                    // activity.
                    Intent intent = new Intent(context, typeof(EditProfile.EditProfile));
                    intent.PutExtra("Type", "Normal");
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- ProfileClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }

        class HomeClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public HomeClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    // Each tap starts a new Home activity on the stored context, which is the only
                    // change this listener makes.
                    Intent intent = new Intent(context, typeof(Home.Home));
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- HomeClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }

        /// <summary>
        /// Unlike the other listeners, this one has no try/catch.
        /// </summary>
        class SongIdClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public SongIdClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                // The target is resolved by its Java class name when the row is tapped, not by a
                // C# type, so a failed lookup throws out of OnClick.
                context.StartActivity(new Intent(context, Java.Lang.Class.ForName ("me.lanrovia.tether.SongIdSearch")));
            }

        }

        class ChartsClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public ChartsClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    // Each listener below starts its activity by C# type and handles exceptions
                    // the same way: it reports to Insights and calls InsertError with its own
                    // listener name.
                    Intent intent = new Intent(context, typeof(me.lanrovia.tether.Charts.Charts));
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- ChartsClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }

        class MediaClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public MediaClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    Intent intent = new Intent(context, typeof(me.lanrovia.tether.Media.Media));
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- MediaClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }

        class LiveArchiveClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public LiveArchiveClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    // The error source string names this listener, which separates its errors from
                    // those of the other rows in the logged data.
                    Intent intent = new Intent(context, typeof(me.lanrovia.tether.LiveArchive.LiveArchive));
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- LiveArchiveClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }

        class MusicWallClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public MusicWallClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    // MusicWall is referenced through its namespace import, so this name must
                    // resolve to the activity type in that namespace.
                    Intent intent = new Intent(context, typeof(MusicWall.MusicWall));
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- MusicWallClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }

        class SettingClick : Java.Lang.Object, View.IOnClickListener
        {
            Context context;
            public SettingClick(Context context)
            {
                this.context = context;
            }

            public void OnClick(View v)
            {
                try
                {
                    // Settings is opened with no extras, so that screen gets only the plain
                    // Intent.
                    Intent intent = new Intent(context, typeof(Settings.Settings));
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Insights.Report(ex);
                    DataLogic.InsertError("ManageFlyoutMenu -- SettingClick", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }

        }
    }
}
