/*
 * Binds a list of FileListItem entries to rows that show a name, a picture and a metadata line,
 * and wires row taps and a per-row menu. The type string given to the constructor decides how
 * every row behaves. GetView asks GetItemMetadata for either embedded cover art plus artist, album
 * and title text, or a folder icon plus the path. It then attaches a PlayOnCliclListner that opens
 * the player or a folder view. The menu's add-to-playlist entry builds a dialog through
 * InitPlaylistsDialog, whose list comes from PlayListsSource and whose row clicks insert the item
 * into the chosen playlist; the dialog and playlist list live in adapter fields that the nested
 * listeners read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Views;
using Android.Widget;
using System.IO;
using Android.Webkit;
using me.lanrovia.tether.DB.Tables;
using Android.App;

namespace me.lanrovia.tether.SDCardStorage
{
    class FileListItemAdapter : BaseAdapter<FileListItem>
    {
        Context _context;
        List<FileListItem> _FileListItems = new List<FileListItem>();
        /// <summary>
        /// Compared case-insensitively with "directory" and "file"; any other value gives rows with
        /// no click handler, resource id 0 as the image and no description.
        /// </summary>
        string _fileType;
        /// <summary>
        /// Rebuilt by every InitPlaylistsDialog call; vwOnClick dismisses it once an item has been
        /// added.
        /// </summary>
        public Dialog dialogChoosePlayList;
        /// <summary>
        /// Refreshed by InitPlaylistsDialog; vwOnClick indexes it by the row position of
        /// PlayListsSource, so it must hold the same playlists in the same order as that adapter's
        /// own copy.
        /// </summary>
        List<PlayLists> lstPlayLists;

        /// <summary>
        /// The list is kept by reference, so later changes the caller makes to it show up in Count
        /// and in rebound rows.
        /// </summary>
        public FileListItemAdapter(Context context, List<FileListItem> FileListItems, string FileType)
            : base()
        {
            try
            {
                _context = context;
                _FileListItems = FileListItems;
                _fileType = FileType;
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FileListItemAdapter", "FileListItemAdapter Const.", ex.Message + "---" + ex.InnerException);
            }
        }

        public override FileListItem this[int position]
        {
            get { return _FileListItems[position]; }
        }


        public override int Count
        {
            get { return _FileListItems.Count; }
        }


        public override long GetItemId(int position)
        {
            // The id is just the position, so ids change if the list is reordered.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // use the convertView if it exists, else inflate it yourself
                View view = convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.FileListItem, null, false);

                //set up an image for the current file (folder image/audio file embedded image/default audio image)
                ImageView ImageView = view.FindViewById<ImageView>(Resource.Id.ImageView);

                // These starting values are overwritten, since GetItemMetadata assigns all three
                // out parameters first.
                int ResourceImage = 0;
                BitmapDrawable MetadataImage = new BitmapDrawable();
                string DescriptionMetaData = "";
                GetItemMetadata(_FileListItems[position].Path, out ResourceImage, out MetadataImage, out DescriptionMetaData);

                // A null drawable means there was no embedded picture, so the resource icon chosen
                // by GetItemMetadata is shown instead.
                if (MetadataImage == null)
                {
                    ImageView.SetImageResource(ResourceImage);
                }
                else
                {
                    ImageView.SetImageDrawable(MetadataImage);
                }

                FileListItem item = _FileListItems[position];
                ImageButton btnMenu = view.FindViewById<ImageButton>(Resource.Id.btnMenu);

                // A new listener per bind captures this row's item, so a recycled view never opens
                // the menu for the item it showed before.
                btnMenu.SetOnClickListener(new MenuOnClickListener(this, item));

                // Directory rows open the folder on tap and hide the menu button, so only file
                // rows can be added to a playlist.
                if (_fileType.ToLower() == "directory")
                {
                    view.SetOnClickListener(new PlayOnCliclListner(_context, position, item, "directory"));

                    btnMenu.Visibility = ViewStates.Invisible;
                }
                else if (_fileType.ToLower() == "file")
                {
                    view.SetOnClickListener(new PlayOnCliclListner(_context, position, item, "file"));
                }
                //Catalog name
                TextView catName = view.FindViewById<TextView>(Resource.Id.CatalogName);

                catName.Text = _FileListItems[position].Name;

                TextView descriptionMetaData = view.FindViewById<TextView>(Resource.Id.DescriptionMetaData);

                descriptionMetaData.Text = DescriptionMetaData;

                return view;
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FileListItemAdapter", "GetView", ex.Message + "---" + ex.InnerException);
                // On failure the row gets no view at all; the error has already been reported and
                // logged.
                return null;
            }
        }

        /// <summary>
        /// Fills the row's icon, picture and text from the media file or folder path. Only one of
        /// ResourceImage and MetadataImage is meant to be used: a non-null MetadataImage wins in
        /// GetView. For files the description is built from whichever tags are non-empty, e.g.
        /// artist "A", empty album and title "T" give "Artist: A; Song: T"; with no tags it stays
        /// null.
        /// </summary>
        public void GetItemMetadata(String strItemPath, out int ResourceImage, out BitmapDrawable MetadataImage, out string DescriptionMetaData)
        {
            ResourceImage = 0;
            MetadataImage = null;
            DescriptionMetaData = null;
            MediaMetadataRetriever metaDataRetreiver = null;
            try
            {
                if (_fileType.ToLower() == "file")
                {
                    // The retriever holds a native resource, which the finally block below
                    // releases on every path.
                    metaDataRetreiver = new MediaMetadataRetriever();

                    metaDataRetreiver.SetDataSource(strItemPath);

                    byte[] art = metaDataRetreiver.GetEmbeddedPicture();

                    if (art == null)
                    {
                        // With no embedded art the icon falls back to the extension: only video
                        // types get the movie icon, anything else gets the music icon.
                        ResourceImage = GetMimeType(strItemPath) == "audio" ? Resource.Drawable.Music_Icon : Resource.Drawable.Movie_Icon;
                    }
                    else
                    {
                        // The embedded bytes are decoded into a bitmap, which becomes the row's
                        // picture in place of the resource icon.
                        Bitmap bitMap = BitmapFactory.DecodeByteArray(art, 0, art.Length);
                        BitmapDrawable bitmapDrawable = new BitmapDrawable(bitMap);
                        MetadataImage = new BitmapDrawable(bitMap);
                    }


                    // Each tag is added only when present and non-empty; the separators mean a
                    // missing tag leaves no empty "Album: ;" part.
                    if (metaDataRetreiver.ExtractMetadata(MetadataKey.Artist) != null && metaDataRetreiver.ExtractMetadata(MetadataKey.Artist) != "")
                    {
                        DescriptionMetaData += "Artist: " + metaDataRetreiver.ExtractMetadata(MetadataKey.Artist) + "; ";
                    }

                    if (metaDataRetreiver.ExtractMetadata(MetadataKey.Album) != null && metaDataRetreiver.ExtractMetadata(MetadataKey.Album) != "")
                    {
                        DescriptionMetaData += "Album: " + metaDataRetreiver.ExtractMetadata(MetadataKey.Album) + "; ";
                    }

                    if (metaDataRetreiver.ExtractMetadata(MetadataKey.Title) != null && metaDataRetreiver.ExtractMetadata(MetadataKey.Title) != "")
                    {
                        DescriptionMetaData += "Song: " + metaDataRetreiver.ExtractMetadata(MetadataKey.Title);
                    }
                }
                else if (_fileType.ToLower() == "directory")
                {
                    // Folders skip the retriever entirely and show their full path as the
                    // description.
                    ResourceImage = Resource.Drawable.Folder;
                    DescriptionMetaData = "Path: " + strItemPath;
                }
            }
            catch (Exception ex)
            {
                // If reading the media fails, for instance when the path cannot be opened, the
                // icon is still chosen by extension, and the description keeps whatever had been
                // built before the error.
                ResourceImage = GetMimeType(strItemPath) == "audio" ? Resource.Drawable.Music_Icon : Resource.Drawable.Movie_Icon;
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FileListItemAdapter", "GetItemMetadata", ex.Message + "---" + ex.InnerException);
            }
            finally
            {
                if (metaDataRetreiver != null)
                    metaDataRetreiver.Release();
            }

            return;
        }

        /// <summary>
        /// Fills a popup created for one click, so the handler attached here lives only as long as
        /// that popup and handlers do not pile up across clicks. The upload entry is hidden and
        /// only the add-to-playlist entry is handled; other entries do nothing.
        /// </summary>
        void HandelPopupMenu(FileListItem item, PopupMenu popup)
        {
            try
            {
                popup.MenuInflater.Inflate(Resource.Menu.ItemMenu, popup.Menu);

                popup.Menu.FindItem(Resource.Id.btnUpload).SetVisible(false);


                popup.MenuItemClick += (s1, arg1) =>
                {
                    if (arg1.Item.ItemId == Resource.Id.btnAddToPlaylist)
                    {
                        // The dialog is rebuilt before each Show so it lists the current playlists
                        // and is bound to this item.
                        InitPlaylistsDialog(item);
                        dialogChoosePlayList.Show();
                    }
                };

                popup.Show();
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FileListItemAdapter", "HandelPopupMenu", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Extends Java.Lang.Object so it can be handed to Android as a Java click listener; it
        /// carries the adapter and the row's item to the popup.
        /// </summary>
        private class MenuOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            FileListItemAdapter main;
            FileListItem item;
            public MenuOnClickListener(FileListItemAdapter main, FileListItem item)
            {
                this.main = main;
                this.item = item;
            }
            public void OnClick(View v)
            {
                try
                {
                    // The popup is anchored to the tapped menu button.
                    PopupMenu popup = new PopupMenu(main._context, v);
                    main.HandelPopupMenu(item, popup);
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("FileListItemAdapter -- MenuOnClickListener", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }
        }


        /// <summary>
        /// Inflates a fresh playlist picker for one file item and stores it in
        /// dialogChoosePlayList; it does not show it. The playlist query runs here and again in
        /// PlayListsSource, which keeps both lists in the same order for vwOnClick.
        /// </summary>
        public void InitPlaylistsDialog(FileListItem item)
        {
            try
            {
                lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();

                LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

                View popUpView = inflater.Inflate(Resource.Layout.AddToPlaylist, null);

                ListView PlayList = (ListView)popUpView.FindViewById(Resource.Id.listView1);

                ImageButton btnAddNewPlaylist = popUpView.FindViewById<ImageButton>(Resource.Id.btnAddNewPlaylist);
                Button btnSaveNewPlaylist = popUpView.FindViewById<Button>(Resource.Id.btnSaveNewPlaylist);
                EditText txtNewPlaylist = popUpView.FindViewById<EditText>(Resource.Id.txtNewPlaylist);

                // Switches the dialog into input mode by showing the name field and save button
                // and hiding the add button.
                btnAddNewPlaylist.Click += delegate
                {
                    btnSaveNewPlaylist.Visibility = ViewStates.Visible;
                    txtNewPlaylist.Visibility = ViewStates.Visible;
                    btnAddNewPlaylist.Visibility = ViewStates.Invisible;
                };
                // Blank or whitespace-only names are ignored. After inserting the playlist the
                // whole dialog is rebuilt and shown again, so the new playlist appears in the
                // list.
                btnSaveNewPlaylist.Click += delegate
                {
                    string PlaylistName = txtNewPlaylist.Text.Trim();

                    if (PlaylistName == "")
                    { return; }

                    clsStaticFunctions.db._PlayListDB.InsertPlayList(PlaylistName);

                    btnSaveNewPlaylist.Visibility = ViewStates.Invisible;
                    txtNewPlaylist.Visibility = ViewStates.Invisible;
                    btnAddNewPlaylist.Visibility = ViewStates.Visible;
                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
                    dialogChoosePlayList.Dismiss();
                    InitPlaylistsDialog(item);
                    dialogChoosePlayList.Show();
                };

                // This adapter loads its own copy of the playlists and receives the file item that
                // a row click will add.
                PlayList.Adapter = new PlayListsSource(this, item);

                dialogChoosePlayList = new Dialog(_context, Resource.Style.DialogSlideAnim);
                dialogChoosePlayList.SetContentView(popUpView);
                dialogChoosePlayList.SetCanceledOnTouchOutside(true);
                // Wrap-content height lets the dialog size itself to the number of playlists.
                dialogChoosePlayList.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FileListItemAdapter", "InitPlaylistsDialog", ex.Message + "---" + ex.InnerException);
            }
        }

        /// <summary>
        /// Lists the user-created playlists inside the picker dialog; each row, when tapped, adds
        /// the adapter's file item to that playlist.
        /// </summary>
        public class PlayListsSource : BaseAdapter<PlayLists>
        {
            FileListItemAdapter main;
            List<PlayLists> lstPlayLists;
            FileListItem FileListItemitem;
            public PlayListsSource(FileListItemAdapter main, FileListItem FileListItemitem)
                : base()
            {
                try
                {
                    this.main = main;
                    this.FileListItemitem = FileListItemitem;

                    // Same query as InitPlaylistsDialog, so positions here match
                    // main.lstPlayLists.
                    lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsUserCreated();
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("FileListItemAdapter -- PlayListsSource", "PlayListsSource Const.", ex.Message + "---" + ex.InnerException);
                }
            }

            public override int Count
            {
                get { return lstPlayLists.Count; }
            }

            public override PlayLists this[int position]
            {
                get { return lstPlayLists[position]; }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    View view = convertView;
                    if (view == null)
                    {
                        view = LayoutInflater.From(main._context).Inflate(Resource.Layout.AddToPlaylistItem, null, false);
                    }
                    var PlayListItem = lstPlayLists[position];

                    TextView playlistName = view.FindViewById<TextView>(Resource.Id.txtPlaylistName);
                    playlistName.Text = PlayListItem.UserPlaylist_Name;

                    // The position stored in Tag is what vwOnClick parses back to find the chosen
                    // playlist.
                    view.Tag = position;


                    // The listener carries the file item, not the playlist; the playlist is looked
                    // up from the tag at click time.
                    view.SetOnClickListener(new vwOnClick(main, FileListItemitem));

                    return view;
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("FileListItemAdapter -- PlayListsSource", "GetView", ex.Message + "---" + ex.InnerException);
                    return null;
                }
            }

            /// <summary>
            /// Handles a tap on one playlist row: it inserts the file item into that playlist,
            /// shows a confirmation and closes the picker.
            /// </summary>
            public class vwOnClick : Java.Lang.Object, View.IOnClickListener
            {
                FileListItemAdapter main;
                FileListItem item;
                public vwOnClick(FileListItemAdapter main, FileListItem item)
                {
                    this.main = main;
                    this.item = item;
                }
                public void OnClick(View v)
                {
                    try
                    {
                        // The position comes from the tag set in GetView and indexes
                        // main.lstPlayLists, not this adapter's copy.
                        int position = int.Parse(v.Tag.ToString());

                        PlayLists PlaylistItem = main.lstPlayLists[position];
                        string thumb = "";
                        // The thumbnail is chosen from the item's MimeType; any value other than
                        // "audio" or "video" stores an empty thumbnail.
                        if (item.MimeType == "audio")
                        {
                            thumb = "http://playlist-icons.example/images/PlaylistIcon/Audio-icon.png";
                        }
                        else if (item.MimeType == "video")
                        {
                            thumb = "http://playlist-icons.example/images/PlaylistIcon/Video-icon.png";
                        }

                        // The playlist is identified by both its local and external ids; the item
                        // is stored by name and path, with the remaining fields left empty or
                        // false.
                        clsStaticFunctions.db._PlayListDB.InsertPlayListItem(PlaylistItem.UserPlaylistLocalID, PlaylistItem.UserPlaylistExternalID, item.Name, item.Path, "", "", "", false, thumb);
                        clsStaticFunctions.DisplayAlertDialog(main._context, "Added to playlist: " + PlaylistItem.UserPlaylist_Name);
                        main.dialogChoosePlayList.Dismiss();
                    }
                    catch (System.Exception ex)
                    {
                        Xamarin.Insights.Report(ex);
                        DataLogic.InsertError("FileListItemAdapter -- vwOnClick", "OnClick", ex.Message + "---" + ex.InnerException);
                    }
                }
            }
        }




        /// <summary>
        /// Opens the target of a tapped row; the type string fixed at bind time decides between the
        /// player and the folder view.
        /// </summary>
        public class PlayOnCliclListner : Java.Lang.Object, View.IOnClickListener
        {
            Context _context;
            int position;
            FileListItem FileListItemitem;
            string type;
            public PlayOnCliclListner(Context _context, int position, FileListItem FileListItemitem, string type)
            {
                this._context = _context;
                this.position = position;
                this.FileListItemitem = FileListItemitem;
                this.type = type;
            }

            public void OnClick(View v)
            {
                try
                {
                    // The player receives only the library type and this row's position as its
                    // starting index, not a path, so that position must line up with the list the
                    // player loads.
                    if (type == "file")
                    {
                        Intent intent = new Intent(_context, typeof(Player));
                        
                        intent.PutExtra("Type", "MyLibrary");
                        intent.PutExtra("LibraryType", FileListItemitem.MimeType);
                        intent.PutExtra("CurrentIndex", position);
                        _context.StartActivity(intent);
                    }
                    else if (type == "directory")
                    {
                        // The folder view receives the folder path and the mime type to filter by.
                        Intent intent = new Intent(_context, typeof(FolderContent));

                        intent.PutExtra("FolderPath", FileListItemitem.Path);
                        intent.PutExtra("Mimetype", FileListItemitem.MimeType);
                        // Launching from the application context rather than an activity requires
                        // the NewTask flag.
                        intent.SetFlags(ActivityFlags.NewTask); 
                        Android.App.Application.Context.StartActivity(intent);
                    }
                }
                catch (System.Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    DataLogic.InsertError("FileListItemAdapter -- PlayOnCliclListner", "OnClick", ex.Message + "---" + ex.InnerException);
                }
            }
        }

        public string GetMimeType(String strItemPath)
        {
            string mime = "";
            string mimeType = ""; 
            try
            {
                String extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(strItemPath);
                if (extension != null)
                {
                    mime = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                }
                if (mime == null)
                {
                    mime = "*/*";
                }
                if (mime.Contains("video"))
                {
                    mimeType = "video";
                }
                else
                {
                    mimeType = "audio";
                }
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FileListItemAdapter", "GetMimeType", ex.Message + "---" + ex.InnerException);
            }
            return mimeType;
        }
    }
}
