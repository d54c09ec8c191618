/*
 * Shows the device's music in one frame as either a folder list or a song list, switched by two
 * tab labels. OnCreate sets up a custom action bar whose back button finishes the activity. It
 * builds both list views once from the shared clsStaticFunctions lists and hands them to ShowList,
 * which keeps one of them in layLibraryContent at a time. Folders show first, and an alert follows
 * when no song was found. An exception in OnCreate is reported and logged, and the screen stays
 * set up only as far as it got.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;

namespace me.lanrovia.tether.SDCardStorage
{
    [Activity(Label = "MyLibrary")]
    class MyLibrary : Activity
    {
        FrameLayout layLibraryContent;
        TextView btnLibraryFolders;
        TextView btnLibrarySongs;
        View vwFolders;
        View vwSongs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.actionBarViewforStack);
                ActionBar.SetDisplayShowCustomEnabled(true);

                TextView title = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtPageTitle);
                title.Text = "MY LIBRARY";

                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnHome);
                btnBack.Click += delegate
                {
                    Finish();
                };
                SetContentView(Resource.Layout.MyLibrary);

                RequestedOrientation = ScreenOrientation.Portrait;

                // MusicWall filled AudioFolders and AudioFiles before starting this screen.
                // A folder row opens FolderContent; a song row opens Player (Type "MyLibrary"), which indexes AudioFiles.
                LayoutInflater inflater = LayoutInflater.From(this);
                // Both views are built once here, and the same instances are swapped in on every
                // tab tap.
                vwFolders = FilesLoader.DisplayFilesList(inflater, clsStaticFunctions.AudioFolders, "Directory", "audio");
                vwSongs = FilesLoader.DisplayFilesList(inflater, clsStaticFunctions.AudioFiles, "File", "audio");

                layLibraryContent = FindViewById<FrameLayout>(Resource.Id.layLibraryContent);
                btnLibraryFolders = FindViewById<TextView>(Resource.Id.btnLibraryFolders);
                btnLibrarySongs = FindViewById<TextView>(Resource.Id.btnLibrarySongs);
                btnLibraryFolders.Click += delegate { ShowList(vwFolders); };
                btnLibrarySongs.Click += delegate { ShowList(vwSongs); };

                ShowList(vwFolders);

                // This check runs after the folders list is already in place, so the alert appears
                // over it. A null song list counts the same as an empty one.
                if (clsStaticFunctions.AudioFiles == null || clsStaticFunctions.AudioFiles.Count == 0)
                {
                    clsStaticFunctions.DisplayAlertDialog(this, "No music found. Put your songs in a folder named Music on your device.");
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MyLibrary", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        private void ShowList(View vwList)
        {
            try
            {
                // Clearing first keeps a single child in the frame and detaches the list shown
                // before. This matters because Android throws when a view that still has a parent
                // is added again, which would happen when the same tab is tapped twice.
                layLibraryContent.RemoveAllViews();
                // A null view leaves the frame empty rather than failing.
                if (vwList != null)
                {
                    layLibraryContent.AddView(vwList);
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("MyLibrary", "ShowList", ex.Message + "---" + ex.InnerException);
            }
        }
    }
}
