/*
 * Lists the files in one folder that match a media type, and plays them on tap. OnCreate reads the
 * folder path and type from the intent and sets a custom action bar titled with the folder name.
 * It then fills the shared clsStaticFunctions._FileListItems with matching files and binds that
 * list through FolderContentAdapter. Each row's listener starts Player with the row's position, so
 * the shared list must stay unchanged between listing and playback.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Net;

namespace me.lanrovia.tether.SDCardStorage
{
    [Activity(Label = "FolderContent")]
    class FolderContent : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                string strFolderPath = Intent.GetStringExtra("FolderPath");
                // Without a "Mimetype" extra, only audio files are listed.
                string strMimeType = Intent.GetStringExtra("Mimetype") ?? "audio";
                Java.IO.File folder = new Java.IO.File(strFolderPath);

                // The custom view must be set before its title and back button can be found below.
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.actionBarViewforStack);
                ActionBar.SetDisplayShowCustomEnabled(true);

                TextView title = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtPageTitle);
                // Shows only the last path segment: a path ending in /Music shows "Music".
                title.Text = folder.Name;

                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnHome);
                btnBack.Click += delegate
                {
                    Finish();
                };
                SetContentView(Resource.Layout.FolderContent);

                RequestedOrientation = ScreenOrientation.Portrait;

                // Player (Type "FolderContent") plays from this list.
                clsStaticFunctions._FileListItems = new List<FileListItem>();
                // ListFiles returns null when the path is not a readable directory, so the list
                // then stays empty instead of throwing.
                Java.IO.File[] files = folder.ListFiles();
                if (files != null)
                {
                    foreach (Java.IO.File file in files)
                    {
                        // The type is guessed from the file name alone. "song.mp3" gives
                        // "audio/mpeg", and its part before the slash, "audio", is compared. A
                        // name with no known extension gives null and is skipped.
                        string mimetype = URLConnection.GuessContentTypeFromName(file.Path);
                        if (!file.IsDirectory && mimetype != null && mimetype.Split('/')[0] == strMimeType)
                        {
                            FileListItem item = new FileListItem();
                            item.Name = file.Name;
                            item.Path = file.Path;
                            item.MimeType = strMimeType;
                            clsStaticFunctions._FileListItems.Add(item);
                        }
                    }
                }

                ListView listView1 = FindViewById<ListView>(Resource.Id.listView1);
                // The adapter gets the same list object, so row positions equal indexes in
                // clsStaticFunctions._FileListItems.
                listView1.Adapter = new FolderContentAdapter(this, clsStaticFunctions._FileListItems);
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FolderContent", "OnCreate", ex.Message + "---" + ex.InnerException);
            }
        }

        // The file rows of FileListItemAdapter, but a tap plays this folder's list (Player Type "FolderContent")
        // instead of clsStaticFunctions.AudioFiles.
        class FolderContentAdapter : FileListItemAdapter
        {
            Context _context;

            public FolderContentAdapter(Context context, List<FileListItem> FileListItems)
                : base(context, FileListItems, "File")
            {
                _context = context;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // The base adapter builds or reuses the row, and the listener is set again on
                // every call, so a recycled row plays its current position.
                View view = base.GetView(position, convertView, parent);
                if (view != null)
                {
                    view.SetOnClickListener(new PlayOnClickListener(_context, position));
                }
                return view;
            }
        }

        class PlayOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            Context _context;
            /// <summary>
            /// The row's position when it was bound, passed to Player as CurrentIndex into the
            /// shared list.
            /// </summary>
            int position;

            public PlayOnClickListener(Context _context, int position)
            {
                this._context = _context;
                this.position = position;
            }

            public void OnClick(View v)
            {
                try
                {
                    // _context is the FolderContent activity that built the adapter, so Player
                    // opens in the same task.
                    Intent intent = new Intent(_context, typeof(Player));
                    intent.PutExtra("Type", "FolderContent");
                    intent.PutExtra("CurrentIndex", position);
                    _context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("FolderContent -- PlayOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }
        }
    }
}
