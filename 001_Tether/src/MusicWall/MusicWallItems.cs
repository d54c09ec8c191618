/*
 * Shows the songs of one playlist, read from a local database, and lets the user play, download,
 * rename, copy, move, share, delete and drag-reorder them. The activity loads the rows into the
 * nested ItemsSource adapter, which builds each row, owns the rename and playlist-chooser dialogs
 * and attaches per-row listeners. Tapping a row either starts a download or opens the player, a
 * menu button opens a popup whose choices act on the item id stored in iMusicWallItemId, and a
 * long press starts a drag handled by the activity. After any change the items are read again from
 * the database and a new adapter is assigned, so the activity's lst and the adapter's list must
 * stay in step because listeners index into them by position.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using UniversalImageLoader.Core;
using UniversalImageLoader.Core.Assist;
using UniversalImageLoader.Core.Display;
using UniversalImageLoader.Core.Listener;
using me.lanrovia.tether.DB.Tables;
using System.Net;
using Android.Content;
using Android.Content.PM;
using Xamarin;
using Android.Annotation;

namespace me.lanrovia.tether.MusicWall
{
    /// <summary>
    /// Nested types read and write this activity's private fields directly: the list, playlist id
    /// and name, and the drag state set on long press.
    /// </summary>
    [Activity(Label = "MusicWallItems")]
    public class MusicWallItems : Activity
    {
        ListView lstPlaylist;
        /// <summary>
        /// Playlist id from the launching intent's "PlaylistID" extra, 0 when the extra is missing;
        /// every reload of the items uses it.
        /// </summary>
        long iPlaylistID;
        /// <summary>
        /// Same text as the page title; compared with "PURCHASED" to hide menu entries and with
        /// "HISTORY" to pick the delete call, and passed on to the player.
        /// </summary>
        string strMusicWallName;
        /// <summary>
        /// Items in display order. PlayOnCliclListner reads this by row position, so it is replaced
        /// together with the adapter after each change.
        /// </summary>
        List<PlayListItems> lst;
        ImageView imgLine;
        /// <summary>
        /// Row height in pixels, set only by the long-press handler; it stays zero until a drag
        /// starts, and NewItemIndex divides by it.
        /// </summary>
        int _iItemHeight;
        /// <summary>
        /// Local id of the dragged item; the drop handler passes it to ChangePlayListItemIndex.
        /// </summary>
        int _iPlayListItemID;
        /// <summary>
        /// Order value of the dragged item, recorded when the drag starts.
        /// </summary>
        int _iPlayListItemIndex;

        /// <summary>
        /// Sets up the custom action bar, the layout and the list, then loads the playlist items;
        /// any exception is reported and logged, leaving the screen as far as it got.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // The custom action bar view replaces the default icon and title; it must be in
                // place before CustomView is searched on the next lines.
                ActionBar.SetDisplayShowHomeEnabled(false);
                ActionBar.SetDisplayShowTitleEnabled(false);
                ActionBar.SetCustomView(Resource.Layout.actionBarViewforStack);
                ActionBar.SetDisplayShowCustomEnabled(true);

                TextView title = ActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtPageTitle);
                // An empty "PlaylistName" extra shows "MUSIC WALL"; any other value is shown as
                // given.
                title.Text = (Intent.GetStringExtra("PlaylistName") == "") ? "MUSIC WALL" : Intent.GetStringExtra("PlaylistName");
                // Reading the name back from the TextView keeps the stored name identical to what
                // is on screen, including the fallback.
                strMusicWallName = title.Text;

                ImageButton btnBack = ActionBar.CustomView.FindViewById<ImageButton>(Resource.Id.btnHome);
                // The back button in the action bar simply closes this screen.
                btnBack.Click += delegate
                {
                    Finish();
                };
                // The content view is set after the action bar setup and before the FindViewById
                // calls below, which would find nothing without it.
                SetContentView(Resource.Layout.MusicWallItemsList);

                // The screen is locked to portrait.
                RequestedOrientation = ScreenOrientation.Portrait;

                iPlaylistID = Intent.GetLongExtra("PlaylistID", 0);
                // Thin marker image that shows where a dragged row would land.
                imgLine = FindViewById<ImageView>(Resource.Id.imgLine);

                //get playlist items list
                lst = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(iPlaylistID);

                //load playlist items
                lstPlaylist = FindViewById<ListView>(Resource.Id.lstPlaylist);
                // The drag listener sits on the whole list, so location, drop and exit events over
                // any row reach it; drags are started by ViewOnLongClickListner on a row.
                lstPlaylist.Drag += lstPlaylist_Drag;
                // The adapter gets the same list object as lst, so both see the same rows until
                // the next reload.
                lstPlaylist.Adapter = new ItemsSource(this, lst);
            }
            catch (Exception exp)
            {
                // Errors go both to Insights and to the local error table.
                Insights.Report(exp);
                DataLogic.InsertError("MusicWallItems", "OnCreate", exp.Message + "---" + exp.InnerException);
            }
        }
        /// <summary>
        /// Runs the base teardown, calls Finish and forces a garbage collection, all inside the
        /// same try so a failure is only logged.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Finish();

                GC.Collect();
            }
            catch (Exception exp)
            {
                Insights.Report(exp);
                DataLogic.InsertError("MusicWallItems", "OnDestroy", exp.Message + "---" + exp.InnerException);
            }
        }

        /// <summary>
        /// Moves the insertion marker while a row is dragged, saves the new position on drop and
        /// hides the marker on drop or exit.
        /// </summary>
        void lstPlaylist_Drag(object sender, View.DragEventArgs e)
        {
            try
            {
                // Location events fire repeatedly while the finger moves; each one recomputes the
                // target slot from the touch point.
                if (e.Event.Action == DragAction.Location)
                {
                    int iNewIndex = NewItemIndex((int)e.Event.GetY(), (int)e.Event.GetX());

                    imgLine.Visibility = ViewStates.Visible;
                    imgLine.BringToFront();
                    // The marker is placed 2 pixels above the slot boundary: with rows 100 pixels
                    // high and slot 3, its top is at 298.
                    imgLine.SetY((iNewIndex * _iItemHeight) - 2);
                    imgLine.SetX(0);
                }
                // On drop the dragged item's id and the computed slot go to the database, which
                // does the reordering.
                if (e.Event.Action == DragAction.Drop)
                {
                    int iNewIndex = NewItemIndex((int)e.Event.GetY(), (int)e.Event.GetX());
                    // _iPlayListItemID was stored by the long-press handler that started this
                    // drag.
                    clsStaticFunctions.db._PlayListDB.ChangePlayListItemIndex(_iPlayListItemID, iNewIndex);
                    imgLine.Visibility = ViewStates.Invisible;
                }
                // Leaving the list area only hides the marker; nothing is saved.
                if (e.Event.Action == DragAction.Exited)
                {
                    imgLine.Visibility = ViewStates.Invisible;
                }
                // Every drag event, whatever its action, reloads the items from the database and
                // replaces the adapter.
                lst = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(iPlaylistID);
                lstPlaylist.Adapter = new ItemsSource(this, lst);
            }
            catch (Exception exp)
            {
                Toast.MakeText(this, exp.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Turns a y coordinate inside the list into a slot index by rounding to the nearer row
        /// boundary; newX is not used. With rows 100 pixels high, y 250 gives row 2 and offset 50,
        /// which is not more than half, so slot 2; y 270 gives offset 70 and slot 3.
        /// </summary>
        private int NewItemIndex(int newY, int newX)
        {
            int iNewIndex = 0;
            // Integer division gives the row under the touch point.
            int iLocalIndex = newY / _iItemHeight;
            // Rows below the last item are clamped to the item count, so slot 0 is above the first
            // item and slot Count below the last.
            iLocalIndex = (iLocalIndex > lst.Count) ? lst.Count : iLocalIndex;

            // The fractional row position is used to find how far into the row the point lies, in
            // pixels.
            double dRowPosition = (double)newY / (double)_iItemHeight;
            double dRowFraction = dRowPosition - iLocalIndex;
            double dOffsetInRow = dRowFraction * _iItemHeight;

            int iOffsetInRow = (int)dOffsetInRow;
            // Exactly half a row counts as the upper slot; only more than half moves to the next
            // slot.
            if (iOffsetInRow > _iItemHeight / 2)
            {
                iNewIndex = ++iLocalIndex;
            }
            else
            {
                iNewIndex = iLocalIndex;
            }

            return iNewIndex;
        }

        #region ItemsSource: List Items Source
        /// <summary>
        /// Adapter for the playlist rows; it also holds the rename dialog, the playlist chooser
        /// dialog and the state shared between the popup menu and those dialogs.
        /// </summary>
        public class ItemsSource : BaseAdapter<PlayListItems>
        {
            /// <summary>
            /// Owning activity, used as context and for its list, playlist id and name.
            /// </summary>
            MusicWallItems main;
            List<PlayListItems> lst;
            ImageLoader imageLoader;
            DisplayImageOptions options;
            /// <summary>
            /// Local id of the item the popup menu was opened for; set by MenuOnClickListner before
            /// HandelPopupMenu, read by rename, copy and move, and reset to 0 after a save or a
            /// copy or move.
            /// </summary>
            int iMusicWallItemId;
            Dialog dialogPlayListEditing;
            TextView lblPlayListEditingTitle;
            EditText txtPlayListItemName;
            Button btnSavePlayList;
            Button btnCancelPlayListDialog;
            /// <summary>
            /// Playlists shown in the chooser, set by the PlayListsSource constructor; row
            /// positions in the chooser index this list.
            /// </summary>
            List<PlayLists> lstMainPlaylists;
            Dialog dialogChoosePlayList;

            /// <summary>
            /// Chooser mode: the menu sets exactly one of these before showing the chooser, and
            /// lstPlayLists_ItemClick clears it after acting.
            /// </summary>
            bool bMoveTo;
            bool bCopyTo;


            /// <summary>
            /// Builds the image options and both dialogs once per adapter; since a new adapter is
            /// created after each change, the dialogs are rebuilt with it.
            /// </summary>
            public ItemsSource(MusicWallItems main, List<PlayListItems> lst)
            {
                try
                {
                    this.main = main;
                    this.lst = lst;
                    imageLoader = ImageLoader.Instance;
                    // Covers show a placeholder while loading and a not-found image for an empty
                    // URI, are cached in memory and drawn with a rounded displayer of radius 0.
                    options = new DisplayImageOptions.Builder()
                        .ShowImageOnLoading(Resource.Drawable.DefaultPlaylistIcon_mdpi)
                        .Displayer(new RoundedBitmapDisplayer(0))
                        .CacheInMemory(true)
                        .ShowImageForEmptyUri(Resource.Drawable.NotFoundPlayListItemCover)
                        .Build();

                    InitEditingDialog();
                    InitPlaylistsDialog();
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "ItemsSource Const.", exp.Message + "---" + exp.InnerException);
                }
            }

            public override int Count
            {
                get { return lst.Count; }
            }

            public override PlayListItems this[int position]
            {
                get { return lst[position]; }
            }

            /// <summary>
            /// The row position doubles as the item id.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            public PlayListItems GetItemAtPosition(int position)
            {
                return lst[position];
            }

            /// <summary>
            /// Fills a row from the item at this position and wires its click, menu and long-press
            /// listeners; the local path field carries either a status marker or the real file
            /// path.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    PlayListItems item = lst[position];
                    View view = convertView;
                    // A recycled row is reused as it is; only a new row is inflated.
                    if (view == null)
                    {
                        view = LayoutInflater.From(main).Inflate(Resource.Layout.PlayListItem, null, false);
                    }

                    TextView txtSongName = view.FindViewById<TextView>(Resource.Id.txtSongName);
                    TextView txtSingerName = view.FindViewById<TextView>(Resource.Id.txtSingerName);
                    ImageView imgPlayListItemCover = view.FindViewById<ImageView>(Resource.Id.imgPlayListItemCover);
                    ImageButton btnPlayListMenu = view.FindViewById<ImageButton>(Resource.Id.btnPlayListMenu);
                    ImageButton btnPlay = view.FindViewById<ImageButton>(Resource.Id.btnPlay);

                    txtSongName.Text = item.UPDetail_SongName;
                    txtSingerName.Text = item.UPDetail_ArtistName;

                    // For "Pending", "Download" and "Downloading" the play and menu buttons are
                    // hidden and the artist line shows the status instead.
                    if (item.UPDetail_LocalPath == "Pending")
                    {
                        btnPlay.Visibility = btnPlayListMenu.Visibility = ViewStates.Invisible;
                        txtSingerName.Text = "Pending";
                        imgPlayListItemCover.SetImageResource(Resource.Drawable.Pending);
                    }
                    else if (item.UPDetail_LocalPath == "Download")
                    {
                        btnPlay.Visibility = btnPlayListMenu.Visibility = ViewStates.Invisible;
                        txtSingerName.Text = "Ready for download";
                        imgPlayListItemCover.SetImageResource(Resource.Drawable.DownloadAvailable);
                    }
                    else if (item.UPDetail_LocalPath == "Downloading")
                    {
                        btnPlay.Visibility = btnPlayListMenu.Visibility = ViewStates.Invisible;
                        txtSingerName.Text = "Downloading ...";
                        imgPlayListItemCover.SetImageResource(Resource.Drawable.DownloadAvailable);
                    }
                    else
                    {
                        // Only rows with a real local path load the cover from its URL; all
                        // loading and progress callbacks are empty.
                        imageLoader.DisplayImage(item.UPDetail_ImageURL, imgPlayListItemCover, options, new ImageLoadingListener(
                            (string imageUri, View view1, Android.Graphics.Bitmap loadedImage) => { },
                            (string imageUri, View view2) => { },
                            (string imageUri, View view3, FailReason failReason) => { },
                            (string imageUri, View view4) => { }),
                            new ImageLoadingProgressListener(
                            (string imageUri, View view5, int current, int total) => { }));
                    }

                    // Both buttons carry the item's local id in their Tag.
                    btnPlayListMenu.Tag = item.UPDetail_LocalID;
                    btnPlay.Tag = item.UPDetail_LocalID;
                    // The play button and the whole row share the same behaviour through separate
                    // PlayOnCliclListner instances, each bound to this position and view.
                    btnPlay.SetOnClickListener(new PlayOnCliclListner(main, this, position, item, view));
                    btnPlayListMenu.SetOnClickListener(new MenuOnClickListner(this, position));
                    view.SetOnClickListener(new PlayOnCliclListner(main, this, position, item, view));
                    // A long press on the row starts the drag that the activity's drag handler
                    // processes.
                    view.SetOnLongClickListener(new ViewOnLongClickListner(main, item));

                    return view;
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "GetView", exp.Message + "---" + exp.InnerException);
                    // A failed row returns null.
                    return null;
                }
            }

            /// <summary>
            /// Reads the item id from the button Tag set in GetView and opens the popup menu for
            /// it.
            /// </summary>
            private void btnPlayListMenu_Click(object sender, EventArgs e)
            {
                try
                {
                    iMusicWallItemId = int.Parse(((ImageButton)sender).Tag.ToString());

                    PopupMenu menu = new PopupMenu(main, (ImageView)sender);
                    HandelPopupMenu(menu);
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "btnPlayListMenu_Click", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Loads the item for iMusicWallItemId, sets which menu entries are visible, and
            /// handles the chosen entry; the handler keeps the item loaded here.
            /// </summary>
            private void HandelPopupMenu(PopupMenu popup)
            {
                try
                {
                    PlayListItems item = clsStaticFunctions.db._PlayListDB.SelectPlayListItemByID(iMusicWallItemId);

                    popup.MenuInflater.Inflate(Resource.Layout.PlayListItemsMenu, popup.Menu);
                    // Share is offered only when the item allows it.
                    popup.Menu.FindItem(Resource.Id.menuShare).SetVisible(item.UPDetail_AllowShare);
                    // In the "PURCHASED" playlist rename, move and delete are hidden, leaving copy
                    // and share where allowed.
                    if (main.strMusicWallName == "PURCHASED")
                    {
                        popup.Menu.FindItem(Resource.Id.menuRename).SetVisible(false);
                        popup.Menu.FindItem(Resource.Id.menuMove).SetVisible(false);
                        popup.Menu.FindItem(Resource.Id.menuDelete).SetVisible(false);
                    }

                    popup.MenuItemClick += (s1, arg) =>
                    {
                        if (arg.Item.ItemId == Resource.Id.menuRename)
                        {
                            lblPlayListEditingTitle.Text = "Rename Playlist Item";
                            txtPlayListItemName.Text = item.UPDetail_SongName;
                            // When the activity is finishing the dialog is rebuilt before being
                            // shown.
                            if (main.IsFinishing == false)
                            {
                                dialogPlayListEditing.Show();
                            }
                            else
                            {
                                InitEditingDialog();
                                dialogPlayListEditing.Show();
                            }
                        }
                        else if (arg.Item.ItemId == Resource.Id.menuCopy)
                        {
                            popup.Dismiss();
                            // Copy and move share one chooser dialog; the flags tell
                            // lstPlayLists_ItemClick which action to perform.
                            bCopyTo = true; bMoveTo = false;
                            if (main.IsFinishing == false)
                            {
                                dialogChoosePlayList.Show();
                            }
                            else
                            {
                                InitPlaylistsDialog();
                                dialogChoosePlayList.Show();
                            }
                        }
                        else if (arg.Item.ItemId == Resource.Id.menuMove)
                        {
                            popup.Dismiss();
                            bMoveTo = true; bCopyTo = false;
                            if (main.IsFinishing == false)
                            {
                                dialogChoosePlayList.Show();
                            }
                            else
                            {
                                InitPlaylistsDialog();
                                dialogChoosePlayList.Show();
                            }
                        }
                        else if (arg.Item.ItemId == Resource.Id.menuShare)
                        {
                            popup.Dismiss();
                            CreateShareSongIntent(item);
                        }
                        else if (arg.Item.ItemId == Resource.Id.menuDelete)
                        {
                            popup.Dismiss();
                            AlertDialog.Builder builder = new AlertDialog.Builder(main);
                            builder.SetMessage(item.UPDetail_SongName + " will be deleted.");
                            // Deletion runs only after the user confirms; the "HISTORY" playlist
                            // uses its own delete call.
                            builder.SetPositiveButton("OK", (sender, args) =>
                            {
                                if (main.strMusicWallName == "HISTORY")
                                {
                                    clsStaticFunctions.db._PlayListDB.DeletePlayListHistoryItem(item.UPDetail_LocalID);
                                }
                                else
                                {
                                    clsStaticFunctions.db._PlayListDB.DeletePlayListItem(item.UPDetail_LocalID);
                                }

                                // Both this adapter's list and the activity's list get the
                                // reloaded items, and a new adapter replaces this one so positions
                                // match again.
                                lst = main.lst = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(main.iPlaylistID);
                                main.lstPlaylist.Adapter = new ItemsSource(main, lst);
                            });
                            builder.Create().Show();
                        }
                    };

                    popup.Show();
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "HandelPopupMenu", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Shares the item's server path as plain text, with the song name as subject, through
            /// the system chooser.
            /// </summary>
            void CreateShareSongIntent(PlayListItems item)
            {
                try
                {
                    var shareIntent = new Intent(Intent.ActionSend).SetType("text/plain")
                                          .AddFlags(ActivityFlags.ClearWhenTaskReset)
                                          .PutExtra(Intent.ExtraSubject, item.UPDetail_SongName)
                                          .PutExtra(Intent.ExtraText, item.UPDetail_ServerPath);
                    main.StartActivity(Intent.CreateChooser(shareIntent, "Share via"));
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("ItemsSource", "CreateShareFileIntent", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Builds the rename dialog from its layout, keeps references to its controls and
            /// attaches the save and cancel handlers.
            /// </summary>
            public void InitEditingDialog()
            {
                try
                {
                    LayoutInflater factory = (LayoutInflater)main.GetSystemService(Context.LayoutInflaterService);
                    View view = factory.Inflate(Resource.Layout.EditPlayListItem, null);

                    dialogPlayListEditing = new Dialog(main, Resource.Style.EditPlayListDialog);
                    dialogPlayListEditing.SetContentView(view);
                    // Tapping outside closes the dialog, which also fires the dismiss handler.
                    dialogPlayListEditing.SetCanceledOnTouchOutside(true);
                    dialogPlayListEditing.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
                    // On any dismiss the name box is cleared, so a later rename starts from the
                    // text set in the menu handler.
                    dialogPlayListEditing.DismissEvent += new EventHandler(dialogPlayListEditing_DismissEvent);

                    lblPlayListEditingTitle = view.FindViewById<TextView>(Resource.Id.lblPlayListEditingTitle);
                    txtPlayListItemName = view.FindViewById<EditText>(Resource.Id.txtPlayListItemName);
                    btnSavePlayList = view.FindViewById<Button>(Resource.Id.btnSavePlayList);
                    btnCancelPlayListDialog = view.FindViewById<Button>(Resource.Id.btnCancelPlayListDialog);

                    btnSavePlayList.Click += btnSavePlayList_Click;
                    btnCancelPlayListDialog.Click += btnCancelPlayListDialog_Click;
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "InitEditingDialog", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Returns true only when the new name is not blank and the database name check passes;
            /// each failure shows a toast.
            /// </summary>
            private bool Validation()
            {
                try
                {
                    if (txtPlayListItemName.Text.Trim() == "")
                    {
                        Toast.MakeText(Android.App.Application.Context, "Please, Type Item Name", ToastLength.Short).Show();
                        return false;
                    }

                    // A false result from the name check is treated as a clash with an existing
                    // item name.
                    if (clsStaticFunctions.db._PlayListDB.CheckPlayLisItemtNameExist(this.iMusicWallItemId, txtPlayListItemName.Text) == false)
                    {
                        Toast.MakeText(Android.App.Application.Context, "Item Name Already Exist", ToastLength.Short).Show();
                        return false;
                    }

                    return true;
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "Validation", exp.Message + "---" + exp.InnerException);
                    return false;
                }
            }

            /// <summary>
            /// Saves the new name through RenamePlayListItem after validation, then refreshes the
            /// list and closes the dialog.
            /// </summary>
            private void btnSavePlayList_Click(object sender, EventArgs e)
            {
                try
                {
                    if (Validation() == false)
                    {
                        return;
                    }

                    // The item is loaded again by id so only its song name is changed before it is
                    // written back.
                    PlayListItems item = clsStaticFunctions.db._PlayListDB.SelectPlayListItemByID(iMusicWallItemId);
                    item.UPDetail_SongName = txtPlayListItemName.Text;
                    clsStaticFunctions.db._PlayListDB.RenamePlayListItem(item);

                    // Clearing the id after the save matches the reset done after copy or move.
                    iMusicWallItemId = 0;
                    // The assignment inside the argument updates the activity's list in the same
                    // step that builds the new adapter.
                    main.lstPlaylist.Adapter = new ItemsSource(main, main.lst = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(main.iPlaylistID));
                    txtPlayListItemName.Text = "";
                    dialogPlayListEditing.Dismiss();
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "btnSavePlayList_Click", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Clears the name box whenever the rename dialog closes, whether by save, cancel or an
            /// outside tap.
            /// </summary>
            private void dialogPlayListEditing_DismissEvent(object sender, EventArgs e)
            {
                try
                {
                    txtPlayListItemName.Text = "";
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "dialogPlayListEditing_DismissEvent", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Cancel only closes the dialog; the dismiss handler clears the text.
            /// </summary>
            private void btnCancelPlayListDialog_Click(object sender, EventArgs e)
            {
                try
                {
                    dialogPlayListEditing.Dismiss();
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "btnCancelPlayListDialog_Click", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Builds the chooser dialog listing target playlists, with an inline form for adding a
            /// new playlist.
            /// </summary>
            public void InitPlaylistsDialog()
            {
                try
                {
                    LayoutInflater factory = (LayoutInflater)main.GetSystemService(Context.LayoutInflaterService);
                    View view = factory.Inflate(Resource.Layout.RowListNameLayout, null);
                    ListView lstPlayLists = (ListView)view.FindViewById(Resource.Id.lstPlayLists);
                    ImageButton btnAddNewPlaylist = view.FindViewById<ImageButton>(Resource.Id.btnAddNewPlaylist);
                    Button btnSaveNewPlaylist = view.FindViewById<Button>(Resource.Id.btnSaveNewPlaylist);
                    EditText txtNewPlaylist = view.FindViewById<EditText>(Resource.Id.txtNewPlaylist);
                    // The add button swaps itself for the name box and save button.
                    btnAddNewPlaylist.Click += delegate
                    {
                        btnSaveNewPlaylist.Visibility = ViewStates.Visible;
                        txtNewPlaylist.Visibility = ViewStates.Visible;
                        btnAddNewPlaylist.Visibility = ViewStates.Invisible;
                    };
                    // A blank name is ignored. Otherwise the playlist is inserted, the form is
                    // reset, and the dialog is closed, rebuilt and shown again so the new playlist
                    // appears in the list.
                    btnSaveNewPlaylist.Click += delegate
                    {
                        string playlistName = txtNewPlaylist.Text.Trim();
                        if (playlistName == "")
                        {
                            return;
                        }
                        clsStaticFunctions.db._PlayListDB.InsertPlayList(playlistName);
                        btnSaveNewPlaylist.Visibility = ViewStates.Invisible;
                        txtNewPlaylist.Visibility = ViewStates.Invisible;
                        btnAddNewPlaylist.Visibility = ViewStates.Visible;
                        // The old dialog must be dismissed before InitPlaylistsDialog replaces
                        // dialogChoosePlayList with a new one.
                        dialogChoosePlayList.Dismiss();
                        InitPlaylistsDialog();
                        dialogChoosePlayList.Show();
                    };
                    // Constructing PlayListsSource also stores its list in lstMainPlaylists, which
                    // the item click handler indexes.
                    lstPlayLists.Adapter = new PlayListsSource(main, this);
                    lstPlayLists.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lstPlayLists_ItemClick);

                    dialogChoosePlayList = new Dialog(main, Resource.Style.EditPlayListDialog);
                    dialogChoosePlayList.SetContentView(view);
                    dialogChoosePlayList.SetCanceledOnTouchOutside(true);
                    dialogChoosePlayList.Window.Attributes.Height = ViewGroup.LayoutParams.WrapContent;
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "InitPlaylistsDialog", exp.Message + "---" + exp.InnerException);
                }
            }

            /// <summary>
            /// Copies or moves the menu's item to the tapped playlist, then clears the id, closes
            /// the chooser and reloads the list.
            /// </summary>
            void lstPlayLists_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
            {
                try
                {
                    if (bMoveTo)
                    {
                        // Move passes the target playlist's external id and the item's local id.
                        clsStaticFunctions.db._PlayListDB.MoveItem(this.lstMainPlaylists[e.Position].UserPlaylistExternalID, iMusicWallItemId);
                        bMoveTo = false;
                    }
                    if (bCopyTo)
                    {
                        // Copy passes both the local and the external id of the target playlist.
                        clsStaticFunctions.db._PlayListDB.CopyItem(this.lstMainPlaylists[e.Position].UserPlaylistLocalID, this.lstMainPlaylists[e.Position].UserPlaylistExternalID, iMusicWallItemId);
                        bCopyTo = false;
                    }
                    iMusicWallItemId = 0;
                    dialogChoosePlayList.Dismiss();
                    main.lstPlaylist.Adapter = new ItemsSource(main, main.lst = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(main.iPlaylistID));
                }
                catch (Exception exp)
                {
                    Insights.Report(exp);
                    DataLogic.InsertError("MusicWallItems -- ItemsSource", "lstPlayLists_ItemClick", exp.Message + "---" + exp.InnerException);
                }
            }

            #region PlayListsSource: List Items Source
            /// <summary>
            /// Adapter for the chooser dialog's playlist names.
            /// </summary>
            public class PlayListsSource : BaseAdapter<PlayLists>
            {
                MusicWallItems main;
                ItemsSource ItemsMain;
                List<PlayLists> lstPlayLists;

                public PlayListsSource(MusicWallItems main, ItemsSource ItemsMain)
                {
                    try
                    {
                        this.main = main;
                        this.ItemsMain = ItemsMain;
                        // Playlists come from SelectPlayListsEscapeID given the current playlist
                        // id.
                        lstPlayLists = clsStaticFunctions.db._PlayListDB.SelectPlayListsEscapeID(main.iPlaylistID);
                        // The outer adapter gets this same list object, so a clicked position in
                        // the chooser refers to the same playlist in lstMainPlaylists.
                        ItemsMain.lstMainPlaylists = lstPlayLists;
                    }
                    catch (Exception exp)
                    {
                        Insights.Report(exp);
                        DataLogic.InsertError("MusicWallItems -- ItemsSource -- PlayListsSource", "PlayListsSource Const.", exp.Message + "---" + exp.InnerException);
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

                /// <summary>
                /// Shows one playlist name per row, reusing a recycled row when given one.
                /// </summary>
                public override View GetView(int position, View convertView, ViewGroup parent)
                {
                    try
                    {
                        View view = convertView;
                        if (view == null)
                        {
                            view = LayoutInflater.From(main).Inflate(Resource.Layout.RowListNameRow, null, false);
                        }

                        PlayLists item = lstPlayLists[position];
                        TextView lblListName = view.FindViewById<TextView>(Resource.Id.lblListName);
                        lblListName.Text = item.UserPlaylist_Name;

                        return view;
                    }
                    catch (Exception exp)
                    {
                        Insights.Report(exp);
                        DataLogic.InsertError("MusicWallItems -- ItemsSource -- PlayListsSource", "GetView", exp.Message + "---" + exp.InnerException);
                        // A failed row returns null.
                        return null;
                    }
                }
            }
            #endregion
            /// <summary>
            /// Handles a tap on a row or its play button: waits on pending or downloading items,
            /// downloads items marked "Download", and opens the player for the rest.
            /// </summary>
            public class PlayOnCliclListner : Java.Lang.Object, View.IOnClickListener
            {
                MusicWallItems main;
                ItemsSource subMain;
                int position;
                PlayListItems item;
                /// <summary>
                /// Row view whose controls are updated while a download runs.
                /// </summary>
                View vw;

                public PlayOnCliclListner(MusicWallItems main, ItemsSource subMain, int position, PlayListItems item, View vw)
                {
                    this.main = main;
                    this.subMain = subMain;
                    this.position = position;
                    this.item = item;
                    this.vw = vw;
                }

                /// <summary>
                /// The status is checked in the order Pending, Download, Downloading; anything else
                /// is treated as playable.
                /// </summary>
                public void OnClick(View v)
                {
                    try
                    {
                        TextView txtSingerName = vw.FindViewById<TextView>(Resource.Id.txtSingerName);
                        ImageView imgPlayListItemCover = vw.FindViewById<ImageView>(Resource.Id.imgPlayListItemCover);
                        ImageButton btnPlayListMenu = vw.FindViewById<ImageButton>(Resource.Id.btnPlayListMenu);
                        ImageButton btnPlay = vw.FindViewById<ImageButton>(Resource.Id.btnPlay);

                        // The item is read again from the activity's list by position, so the
                        // status reflects the latest reload rather than the one seen when the row
                        // was built.
                        item = main.lst[position];
                        if (item.UPDetail_LocalPath == "Pending")
                        {
                            Toast.MakeText(main, "Please wait, item still preparing", ToastLength.Long).Show();
                            return;
                        }
                        else if (item.UPDetail_LocalPath == "Download")
                        {
                            // The download goes to the documents folder under the last path
                            // segment of the server path; "x/y/track.mp3" gives "track.mp3".
                            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                            string[] filePath = item.UPDetail_ServerPath.Split('/');
                            var fileName = filePath[filePath.Count() - 1];
                            var localPath = System.IO.Path.Combine(folder, fileName);

                            WebClient client = new WebClient();
                            // The item is marked "Downloading" before the transfer starts, so
                            // further taps hit the waiting branch.
                            clsStaticFunctions.db._PlayListDB.UpdatePlayListItemDownloadPath(item.UPDetail_ExternalID, item.UPDetail_ServerPath, "Downloading");
                            txtSingerName.Text = "Downloading ...";
                            // On error or cancel the item goes back to "Download"; on success the
                            // local file path is stored and the row shows the artist, buttons and
                            // cover again.
                            client.DownloadFileCompleted += delegate(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
                            {
                                client.Dispose();
                                if (e.Error != null || e.Cancelled)
                                {
                                    clsStaticFunctions.db._PlayListDB.UpdatePlayListItemDownloadPath(item.UPDetail_ExternalID, item.UPDetail_ServerPath, "Download");
                                    txtSingerName.Text = "Ready for download";
                                    return;
                                }
                                clsStaticFunctions.db._PlayListDB.UpdatePlayListItemDownloadPath(item.UPDetail_ExternalID, item.UPDetail_ServerPath, localPath);
                                txtSingerName.Text = item.UPDetail_ArtistName;
                                btnPlay.Visibility = btnPlayListMenu.Visibility = ViewStates.Visible;
                                subMain.imageLoader.DisplayImage(item.UPDetail_ImageURL, imgPlayListItemCover, subMain.options, new ImageLoadingListener(
                                    (string imageUri, View view1, Android.Graphics.Bitmap loadedImage) => { },
                                    (string imageUri, View view2) => { },
                                    (string imageUri, View view3, FailReason failReason) => { },
                                    (string imageUri, View view4) => { }),
                                    new ImageLoadingProgressListener(
                                    (string imageUri, View view5, int current, int total) => { }));

                                // Only the activity's list is reloaded here; the adapter is kept.
                                main.lst = clsStaticFunctions.db._PlayListDB.SelectPlayListItems(main.iPlaylistID);
                            };
                            // The transfer runs asynchronously, and the method returns at once.
                            client.DownloadFileAsync(new System.Uri(item.UPDetail_ServerPath), localPath);
                            return;
                        }
                        else if (item.UPDetail_LocalPath == "Downloading")
                        {
                            Toast.MakeText(main, "Please wait, item still downloading", ToastLength.Long).Show();
                            return;
                        }

                        //play...
                        Intent intent = new Intent(main, typeof(Player));
                        // The player receives the source type, playlist id and name, and the
                        // tapped position as the starting index.
                        intent.PutExtra("Type", "MusicWall");
                        intent.PutExtra("PlaylistId", main.iPlaylistID);
                        intent.PutExtra("PlaylistName", main.strMusicWallName);
                        intent.PutExtra("CurrentIndex", position);
                        main.StartActivity(intent);
                    }
                    catch (Exception exp)
                    {
                        Insights.Report(exp);
                        DataLogic.InsertError("MusicWallItems -- ItemsSource -- PlayOnCliclListner", "OnClick", exp.Message + "---" + exp.InnerException);
                    }
                }
            }

            /// <summary>
            /// Opens the popup menu for the row at its position, unless the item's server path is
            /// "Pending".
            /// </summary>
            public class MenuOnClickListner : Java.Lang.Object, View.IOnClickListener
            {
                ItemsSource main;
                int position;

                public MenuOnClickListner(ItemsSource main, int position)
                {
                    this.main = main;
                    this.position = position;
                }

                public void OnClick(View v)
                {
                    try
                    {
                        if (main.lst[position].UPDetail_ServerPath == "Pending")
                        {
                            Toast.MakeText(main.main, "Please wait, item still preparing", ToastLength.Long).Show();
                            return;
                        }

                        // The item id must be stored before HandelPopupMenu, which loads the item
                        // by that id.
                        main.iMusicWallItemId = main.lst[position].UPDetail_LocalID;

                        PopupMenu menu = new PopupMenu(main.main, (ImageView)v);
                        main.HandelPopupMenu(menu);
                    }
                    catch (Exception exp)
                    {
                        Insights.Report(exp);
                        DataLogic.InsertError("MusicWallItems -- ItemsSource --MenuOnClickListner", "OnClick", exp.Message + "---" + exp.InnerException);
                    }
                }
            }

            /// <summary>
            /// Starts a drag of the row on long press and records the drag state the activity's
            /// drag handler uses.
            /// </summary>
            public class ViewOnLongClickListner : Java.Lang.Object, View.IOnLongClickListener
            {
                MusicWallItems main;
                PlayListItems item;

                public ViewOnLongClickListner(MusicWallItems main, PlayListItems item)
                {
                    this.main = main;
                    this.item = item;
                }

                public bool OnLongClick(View v)
                {
                    // The pressed row's height is taken as the height of every row when
                    // NewItemIndex converts a y coordinate to a slot.
                    main._iItemHeight = v.Height;
                    main._iPlayListItemID = item.UPDetail_LocalID;
                    main._iPlayListItemIndex = item.UPDetail_Order;

                    // The clip carries the item's order as text, and the row view itself is passed
                    // as the drag's local state, with no flags.
                    ClipData data = ClipData.NewPlainText("PlayListItem", item.UPDetail_Order.ToString());
                    View.DragShadowBuilder shadow = new View.DragShadowBuilder(v);

                    v.StartDrag(data, shadow, v, 0);
                    // Returning true consumes the long press so the row's click listener does not
                    // also fire.
                    return true;
                }
            }

		}
		#endregion
	}
}
